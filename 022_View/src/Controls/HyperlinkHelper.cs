/*
 * Adds an attached Command property for Hyperlink elements. Setting a non-null command hooks the
 * link's Click and Unloaded events, and clearing the command unhooks them. A click runs the
 * command with the link's CommandParameter if CanExecute allows it, and routed commands use
 * CommandTarget, or the link itself when that is null. Unloading removes the handlers and hooks a
 * one-shot Loaded that restores them if a command is still set.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;

namespace View.Controls
{
    public sealed class HyperlinkHelper : DependencyObject
    {
        static HyperlinkHelper()
        {
            // The callback is assigned before registration; the other order would put a null
            // callback into the metadata.
            _commandPropertyChanged = CommandChanged;
            CommandProperty = DependencyProperty.RegisterAttached("Command", typeof(ICommand),
                typeof(HyperlinkHelper), new UIPropertyMetadata(null, _commandPropertyChanged));
        }

        public static readonly DependencyProperty CommandProperty;

        public static ICommand GetCommand(DependencyObject obj) => (ICommand)obj.GetValue(CommandProperty);

        public static void SetCommand(DependencyObject obj, ICommand value) => obj.SetValue(CommandProperty, value);

        private static PropertyChangedCallback _commandPropertyChanged;

        private static void Configure(Hyperlink link)
        {
            if (link == null)
                return;
            // Removing first keeps repeated Configure calls from attaching the handlers twice, and
            // removing a handler that is not attached does nothing.
            Deconfigure(link);
            link.Unloaded += link_Unloaded;
            link.Click += link_Click;
        }

        private static void Deconfigure(Hyperlink link)
        {
            if (link == null)
                return;
            link.Unloaded -= link_Unloaded;
            link.Click -= link_Click;
        }

        /// <summary>
        /// Handlers are removed on Unloaded, so the link runs no command until it is loaded
        /// again.
        /// </summary>
        private static void link_Unloaded(object sender, RoutedEventArgs e)
        {
            if (sender is Hyperlink link)
            {
                Deconfigure(link);
                // Removing before adding leaves exactly one Loaded handler even if Unloaded fires
                // several times.
                link.Loaded -= link_Loaded;
                link.Loaded += link_Loaded;
            }
        }

        private static void link_Loaded(object sender, RoutedEventArgs e)
        {
            if (sender is Hyperlink link)
            {
                // The handler detaches itself, so it runs once for each unload.
                link.Loaded -= link_Loaded;
                if (GetCommand(link) != null)
                    Configure(link);
            }
        }

        private static void link_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Hyperlink link)
            {
                var command = GetCommand(link);
                if (command != null)
                {
                    if (command is RoutedCommand routedCommand)
                    {
                        // Routed commands are routed from a target element, so the link acts as
                        // that target when CommandTarget is null.
                        var target = link.CommandTarget ?? link;
                        if (routedCommand.CanExecute(link.CommandParameter, target))
                            routedCommand.Execute(link.CommandParameter, target);
                    }
                    else
                    {
                        if (command.CanExecute(link.CommandParameter))
                            command.Execute(link.CommandParameter);
                    }
                }
            }
        }

        private static void CommandChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            // Objects that are not a Hyperlink are ignored, so the attached property has no effect
            // on them.
            if (obj is Hyperlink link)
            {
                var command = args.NewValue as ICommand;

                if (command != null)
                    Configure(link);
                else
                    Deconfigure(link);
            }
        }
    }
}
