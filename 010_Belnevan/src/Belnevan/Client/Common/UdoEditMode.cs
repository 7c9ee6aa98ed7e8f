namespace Belnevan.Client.Common
{
    public enum UdoEditMode
    {
        Edit,
        Replicate,
        // The name 032's table library uses for the same copy.
        Duplicate = Replicate
    }
}
