/*
 * Integer progress bounds; FileCopyProgressWindowViewModel treats RangeMax as done.
 */
namespace EvteTo.Horizon.Client.Remote.ViewModels
{
    public class ProgressRange
    {
        public const int RangeMin = 0;
        public const int RangeMax = 100;
    }
}
