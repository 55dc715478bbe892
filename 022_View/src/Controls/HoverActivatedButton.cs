using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace View.Controls
{
    /// <summary>
    /// Description: Custom-Button can be activated by hover test
    /// </summary>
    public sealed class HoverActivatedButton : Button
    {
        /// <summary>
        /// Non-null only while a hover countdown runs; StopTimer nulls it so an old timer never
        /// fires after leave, click or tick.
        /// </summary>
        private DispatcherTimer hoverTimer = null;
        /// <summary>
        /// The pointer must rest 500 ms on the button before HoverCommand runs.
        /// </summary>
        private TimeSpan hoverTimeSpan = new TimeSpan(0, 0, 0, 0, 500);

        public HoverActivatedButton()
        {
            Loaded += HoverActivatedButton_Loaded;
            Unloaded += HoverActivatedButton_Unloaded;
        }
        #region Dependency Properties

        public static readonly DependencyProperty BackgroundPressedProperty =
            DependencyProperty.Register("BackgroundPressed", typeof(Brush), typeof(HoverActivatedButton), new PropertyMetadata(Brushes.Black));

        public static readonly DependencyProperty HoverCommandProperty =
            DependencyProperty.Register("HoverCommand", typeof(ICommand), typeof(HoverActivatedButton));

        public static readonly DependencyProperty HoverCommandParameterProperty =
            DependencyProperty.Register("HoverCommandParameter", typeof(object), typeof(HoverActivatedButton));

        public static readonly DependencyProperty IsHoverActivatedProperty =
            DependencyProperty.Register("IsHoverActivated", typeof(bool), typeof(HoverActivatedButton), new PropertyMetadata(true));

        public static readonly DependencyProperty MenuOpeningCommandProperty =
            DependencyProperty.Register("MenuOpeningCommand", typeof(ICommand), typeof(HoverActivatedButton));

        public static readonly DependencyProperty MenuOpeningParameterProperty =
            DependencyProperty.Register("MenuOpeningParameter", typeof(object), typeof(HoverActivatedButton));

        #endregion

        #region Clrpropertys

        /// <summary>
        /// implimentation of background property
        /// </summary>
        public Brush BackgroundPressed
        {
            get { return (Brush)this.GetValue(BackgroundPressedProperty); }
            set { this.SetValue(BackgroundPressedProperty, value); }
        }

        /// <summary>
        /// implimentation of hovercommand property
        /// </summary>
        public ICommand HoverCommand
        {
            get { return (ICommand)this.GetValue(HoverCommandProperty); }
            set { this.SetValue(HoverCommandProperty, value); }
        }

        /// <summary>
        /// implimentation of hover command parameter property
        /// </summary>		
        public object HoverCommandParameter
        {
            get { return this.GetValue(HoverCommandParameterProperty); }
            set { this.SetValue(HoverCommandParameterProperty, value); }
        }

        /// <summary>
        /// implimentation of ishover activated property
        /// </summary>
        public bool IsHoverActivated
        {
            get { return (bool)this.GetValue(IsHoverActivatedProperty); }
            set { this.SetValue(IsHoverActivatedProperty, value); }
        }

        /// <summary>
        /// implimentation of menuopening command property
        /// </summary>	
        public ICommand MenuOpeningCommand
        {
            get { return (ICommand)this.GetValue(MenuOpeningCommandProperty); }
            set { this.SetValue(MenuOpeningCommandProperty, value); }
        }

        /// <summary>
        /// implimentation of menuOpening command parameter property
        /// </summary>	
        public object MenuOpeningParameter
        {
            get { return this.GetValue(MenuOpeningParameterProperty); }
            set { this.SetValue(MenuOpeningParameterProperty, value); }
        }
        #endregion

        #region Functions
        protected override void OnContextMenuOpening(ContextMenuEventArgs e)
        {
            // Runs before the base handler and without a CanExecute check; a null command leaves
            // only the normal menu opening.
            if (MenuOpeningCommand != null)
                MenuOpeningCommand.Execute(MenuOpeningParameter);

            base.OnContextMenuOpening(e);
        }

        /// <summary>
        /// stops the hover timer when the button is clicked by the mouse
        /// </summary>
        protected override void OnClick()
        {
            // A click cancels a pending hover, so the click is not followed by a HoverCommand from
            // the same visit.
            StopTimer();
            base.OnClick();
        }

        private void HoverActivatedButton_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void HoverActivatedButton_Unloaded(object sender, RoutedEventArgs e)
        {
            // Bindings stay in place so the commands work again after a reload; only a pending
            // hover countdown is ended.
            StopTimer();
        }

        /// <summary>
        /// starts the hover timer and sets the timer tick event to DoButtonClick method
        /// </summary>
        protected override void OnMouseEnter(System.Windows.Input.MouseEventArgs e)
        {
            // Stopping first keeps at most one timer per button when enter fires again.
            StopTimer();
            if (IsHoverActivated)
            {
                // This constructor starts the timer at once and ticks on this button's dispatcher,
                // so HoverCommand runs on the UI thread. Nothing starts when IsHoverActivated is
                // false.
                hoverTimer = new DispatcherTimer(hoverTimeSpan, DispatcherPriority.Normal, new EventHandler(DoButtonClick), this.Dispatcher);
            }
            base.OnMouseEnter(e);
        }

        /// <summary>
        /// stops the hover timer
        /// </summary>
        private void StopTimer()
        {
            if (hoverTimer != null)
            {
                hoverTimer.Stop();
                hoverTimer = null;
            }
        }

        /// <summary>
        /// executes the commands of the hover button
        /// <para>stops the hover timer after the button click</para>
        /// </summary>
        private void DoButtonClick(object sender, EventArgs e)
        {
            // Stopped before executing so the command runs once per hover, not every 500 ms while
            // the pointer stays.
            StopTimer();

            // No CanExecute check; a null HoverCommand makes the tick only end the countdown.
            if (HoverCommand == null) return;

            HoverCommand.Execute(this.HoverCommandParameter);
        }

        /// <summary>
        /// If a timer has been started at MouseEnter, Ends it at this timing.
        /// </summary>
        protected override void OnMouseLeave(System.Windows.Input.MouseEventArgs e)
        {
            StopTimer();
            base.OnMouseLeave(e);
        }
        #endregion
    }
}
