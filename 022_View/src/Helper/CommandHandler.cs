/*
 * ICommand that forwards Execute to the subscribers of its Executed event, passing itself as
 * sender and null event args and ignoring the command parameter; CanExecute is always true.
 */
using System;
using System.Windows.Input;

namespace View.Helper {


    public sealed class CommandHandler : ICommand {

        private EventHandler mExecutedHandler;

        // Das Event 'CanExecuteChanged' erbt ICommand
        private EventHandler mCanExecuteRaisedHandler;


        public event EventHandler Executed {
            add { mExecutedHandler += value; }
            remove { mExecutedHandler -= value; }
        }

        public bool CanExecute(object parameter) {
            return true;
        }

        public event EventHandler CanExecuteChanged {
            add { mCanExecuteRaisedHandler += value; }
            remove { mCanExecuteRaisedHandler -= value; }
        }

        /// <summary>
        /// Does nothing when no handler is subscribed.
        /// </summary>
        public void Execute(object parameter) {
            if (mExecutedHandler != null) {
                mExecutedHandler(this, null);
            }
        }
    }
}
