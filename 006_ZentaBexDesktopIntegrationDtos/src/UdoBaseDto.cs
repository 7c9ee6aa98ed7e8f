/*
 * Declares the abstract base holding the identity fields shared by the user-defined object DTOs,
 * and an enum of their five kinds.
 */
namespace ZentaBex.DesktopIntegration.Dtos
{
    public abstract class UdoBaseDto
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int TableId { get; set; }
        public string ShortName { get; set; }
        public UdoType UdoType { get; set; }
    }

    public enum UdoType
    {
        Input,
        Exhibit,
        Method,
        Report,
        Scalar,
    }
}
