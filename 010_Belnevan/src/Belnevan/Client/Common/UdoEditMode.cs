namespace Belnevan.Client.Common
{
    public enum UdoEditMode
    {
        Edit,
        Replicate
    }
}
