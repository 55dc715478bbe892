// Stand-in for the outside advert service, which can't be had here: the program's IAdvertising
// (008), bound in App. It fetches no advert: it places a blank advert that fills the element the
// list window hands it (the advert header's panel PART_Header) and hands a click on it, the
// advert's link, to the Navigate callback.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Interfaces;

namespace Advertising
{
    public sealed class BlankAdvertising : IAdvertising
    {
        /// <summary>
        /// The blank advert's link.
        /// </summary>
        private static readonly Uri s_link = new Uri("about:blank");

        public void PlaceAdvertisingOn(FrameworkElement elem, Action<Uri> Navigate, IToolbarInteraction toolbarInteraction)
        {
            Border advert = new Border { Background = Brushes.Transparent };
            advert.MouseLeftButtonUp += (sender, e) => Navigate(s_link);
            ((Panel)elem).Children.Add(advert);
        }
    }
}
