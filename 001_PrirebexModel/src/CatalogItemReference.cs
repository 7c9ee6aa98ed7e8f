namespace Prirebex.Model
{
    /// <summary>
    /// Identifies one catalog table: its engine id (RPID), its long and short names and its object
    /// type. Tables with a local id (the last three digits) above 500 are user-defined objects.
    /// </summary>
    public class CatalogItemReference
    {
        public CatalogItemReference(int rpid, string name, string shortName, DataObjectType objectType)
        {
            RPID = rpid;
            Name = name;
            ShortName = shortName;
            ObjectType = objectType;
        }

        public int RPID { get; }

        public string Name { get; }

        public string ShortName { get; }

        public DataObjectType ObjectType { get; }

        public bool IsUserDefined => RPID % 1000 > 500;

        public override string ToString()
        {
            return $"CatalogItemReference({RPID},\"{ShortName}\",{ObjectType})";
        }
    }
}
