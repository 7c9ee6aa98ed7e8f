using Prirebex.Model;

namespace Solrotec.LossReserving.UI.Common.Events
{
    /// <summary>
    /// Payload of UserDefinedObjectCreatedEvent: the new object's id, names and type.
    /// </summary>
    public class UserDefinedObjectCreatedEventArgs
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string ShortName { get; set; }
        public DataObjectType ObjectType { get; set; }
    }

    /// <summary>
    /// Payload of UserDefinedObjectUpdatedEvent: the changed object's id, new names and type.
    /// </summary>
    public class UserDefinedObjectUpdatedEventArgs
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string ShortName { get; set; }
        public DataObjectType ObjectType { get; set; }
    }
}
