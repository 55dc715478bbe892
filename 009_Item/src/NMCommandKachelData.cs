/*
 * NMCommandKachelData extends BaseItemData with a DetectionStateImage that starts at iNone.
 * NMCommandItem.SetDetectionState updates it, and the command views expose it through Data.
 */
using Interfaces;
using ViewHelper;

namespace Item
{
    public sealed class NMCommandKachelData
        : BaseItemData
    {
        public NMCommandKachelData()
            :base()
        {
            DetectionStateImage = new MViewType<ImagesEnum>(ImagesEnum.iNone);
        }

        MViewType<ImagesEnum> _detectionStateImage;
        public MViewType<ImagesEnum> DetectionStateImage
        {
            get { return _detectionStateImage; }
            set { _detectionStateImage = value; }
        }
    }
}
