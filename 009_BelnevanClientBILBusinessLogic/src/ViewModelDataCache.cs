/*
 * A single process-wide instance holding two settable integer dimensions; the private constructor
 * keeps _instance the only one.
 */
namespace Belnevan.Client.BIL.BusinessLogic
{
    public sealed class ViewModelDataCache
    {
        public int MyXDim { get; set; }
        public int MyYDim { get; set; }

        private ViewModelDataCache(){}

        private static readonly ViewModelDataCache _instance = new ViewModelDataCache();
        public static ViewModelDataCache Instance => _instance;
    }
}
