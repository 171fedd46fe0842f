// Stand-in for the single-photo viewer library's region change arguments (SinglePhotoViewerUserControl.RegionOfInterestChangedEventArgs): the region the reframe control holds after a change.
using System;

namespace SinglePhotoViewerUserControl
{
    public class RegionOfInterestChangedEventArgs : EventArgs
    {
        public RegionOfInterestChangedEventArgs(RegionOfInterest regionOfInterest)
        {
            RegionOfInterest = regionOfInterest;
        }

        public RegionOfInterest RegionOfInterest { get; }
    }
}
