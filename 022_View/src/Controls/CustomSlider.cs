/*
 * A Slider that runs a bound ICommand with CommandParameter after user actions that change its
 * value. These actions are the end of a thumb drag, large and small steps up or down, and the
 * jumps to maximum and minimum. Because of this, a thumb drag runs the command only once, at
 * release, rather than on every intermediate value. Each override calls the base method first, so
 * Value is already updated when the command runs.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace View.Controls
{
    /// <summary>
    /// Description: WPF custom slider, use Command 
    /// </summary>
    public sealed class CustomSlider : Slider
    {
        public CustomSlider() { }

        #region Dependency Properties
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand), typeof(CustomSlider));

        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register("CommandParameter", typeof(object), typeof(CustomSlider));
        #endregion

        #region CLR Properties
        public ICommand Command
        {
            get { return (this.GetValue(CommandProperty) as ICommand); }
            set { SetValue(CommandProperty, value); }
        }

        public object CommandParameter
        {
            get { return (this.GetValue(CommandParameterProperty)); }
            set { SetValue(CommandParameterProperty, value); }
        }

        #endregion

        #region Function
        /// <summary>
        /// The base call comes first so the command sees the final Value after the drag.
        /// </summary>
        protected override void OnThumbDragCompleted(DragCompletedEventArgs e)
        {
            base.OnThumbDragCompleted(e);
            Execute();
        }

        protected override void OnIncreaseLarge()
        {
            base.OnIncreaseLarge();
            Execute();
        }

        protected override void OnIncreaseSmall()
        {
            base.OnIncreaseSmall();
            Execute();
        }

        protected override void OnDecreaseLarge()
        {
            base.OnDecreaseLarge();
            Execute();
        }

        protected override void OnDecreaseSmall()
        {
            base.OnDecreaseSmall();
            Execute();
        }

        protected override void OnMaximizeValue()
        {
            base.OnMaximizeValue();
            Execute();
        }

        protected override void OnMinimizeValue()
        {
            base.OnMinimizeValue();
            Execute();
        }

        /// <summary>
        /// Does nothing while Command is unset. Otherwise it passes CommandParameter to Execute as
        /// it is.
        /// </summary>
        private void Execute()
        {
            if (Command == null)
                return;

            Command.Execute(CommandParameter);
        }

        #endregion
    }
}
