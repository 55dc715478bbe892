using System;
using Interfaces;

namespace ViewHelper
{
    /// <summary>
    /// Base of the data behind an item's views. Holds the hidden overlay: the overlay state of the
    /// item that is kept with its data and merged with it, but not shown by a view of its own.
    /// </summary>
    [Serializable]
    public class BaseItemData
    {
        private MViewType<Overlay> m_HiddenOverlay = new MViewType<Overlay>(Overlay.None);

        public BaseItemData()
        {
        }

        public void SetHiddenOverlayHidden()
        {
            SetHiddenOverlay(Overlay.Hidden);
        }

        public void SetHiddenOverlayInfo()
        {
            SetHiddenOverlay(Overlay.Info);
        }

        public void SetHiddenOverlayHelp()
        {
            SetHiddenOverlay(Overlay.Help);
        }

        public void SetHiddenOverlayError()
        {
            SetHiddenOverlay(Overlay.Error);
        }

        public void SetHiddenOverlayAttention()
        {
            SetHiddenOverlay(Overlay.Attention);
        }

        public void SetHiddenOverlay(Overlay overlay)
        {
            m_HiddenOverlay.Value = overlay;
        }

        /// <summary>
        /// Copies the base data from another object; sets changed to true if anything has changed.
        /// </summary>
        /// <returns>True if any property has been changed.</returns>
        public bool FillFrom(BaseItemData data, ref bool changed)
        {
            return m_HiddenOverlay.Merge(data.m_HiddenOverlay.Value, ref changed);
        }
    }
}
