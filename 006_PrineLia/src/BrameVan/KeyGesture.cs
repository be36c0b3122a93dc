/*
 * Defines a command that hands its checks and runs to two delegates given at construction, and a
 * single shared set of keyboard shortcuts. The shortcut set is built once in a private constructor
 * and reached through Instance, whose getters return the stored KeyGesture objects. Sizes use Alt
 * with the top-row digits 1 to 4. Currency pairs use Control, with 1 to 3 for the first group and
 * 4 to 6 for the second, so no two gestures share both key and modifier.
 */
using System;
using System.Windows.Input;
using BrameVan.Portable.Utils;

namespace BrameVan
{
    /// <summary>
    /// Represents a command that runs a key pad task.
    /// </summary>
    public class KeyPadCommand : ICommand
    {
        #region Private Variables
        /// <summary>
        /// Called by Execute with the command parameter passed through unchanged.
        /// </summary>
        private Action<object> commandTask;
        /// <summary>
        /// Decides CanExecute; there is no fallback, so it must be non-null before WPF first
        /// queries the command.
        /// </summary>
        private Func<object, Boolean> canExecuteCommand;
        #endregion

        /// <summary>
        /// Both delegates are stored as given with no null check, and both receive the parameter
        /// WPF passes, which is null when the binding sets no CommandParameter.
        /// </summary>
        public KeyPadCommand(Action<object> CommandTask, Func<object, Boolean> CanExecuteCommand)
        {
            this.commandTask = CommandTask;
            this.canExecuteCommand = CanExecuteCommand;
        }

        public bool CanExecute(object parameter)
        {
            return this.canExecuteCommand(parameter);
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            this.commandTask(parameter);
        }
    }

    /// <summary>
    /// Represents a class provide key gestures for FXIPro UI shortcuts.
    /// </summary>
    public class CommonKeyGesture
    {
        #region Private Variables

        /// <summary>
        /// Guards creation of the shared instance in Instance.
        /// </summary>
        private static object lockObj = new object();
        /// <summary>
        /// Stays null until Instance is first read.
        /// </summary>
        private static CommonKeyGesture instance;
        private KeyGesture size1KeyGuster;
        private KeyGesture size2KeyGuster;
        private KeyGesture size3KeyGuster;
        private KeyGesture size4KeyGuster;

        
        private KeyGesture autoCcyPair1KeyGuster;
        private KeyGesture autoCcyPair2KeyGuster;
        private KeyGesture autoCcyPair3KeyGuster;

        private KeyGesture customCcyPair1KeyGuster;
        private KeyGesture customCcyPair2KeyGuster;
        private KeyGesture customCcyPair3KeyGuster;
        #endregion

        #region Ctor

        /// <summary>
        /// Private, so the only instance comes from Instance. Key.D1 to Key.D6 are the main
        /// keyboard digit row, not the numeric keypad, so Alt+NumPad1 does not match size 1.
        /// </summary>
        private CommonKeyGesture()
        {
            size1KeyGuster = new KeyGesture(Key.D1, ModifierKeys.Alt);
            size2KeyGuster = new KeyGesture(Key.D2, ModifierKeys.Alt);
            size3KeyGuster = new KeyGesture(Key.D3, ModifierKeys.Alt);
            size4KeyGuster = new KeyGesture(Key.D4, ModifierKeys.Alt);

            autoCcyPair1KeyGuster = new KeyGesture(Key.D1, ModifierKeys.Control);
            autoCcyPair2KeyGuster = new KeyGesture(Key.D2, ModifierKeys.Control);
            autoCcyPair3KeyGuster = new KeyGesture(Key.D3, ModifierKeys.Control);

            // Control+4 to 6 continue after the auto pairs' Control+1 to 3, so Control+4 selects
            // custom pair 1 rather than a fourth auto pair.
            customCcyPair1KeyGuster = new KeyGesture(Key.D4, ModifierKeys.Control);
            customCcyPair2KeyGuster = new KeyGesture(Key.D5, ModifierKeys.Control);
            customCcyPair3KeyGuster = new KeyGesture(Key.D6, ModifierKeys.Control);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Represents an instance of <see cref="CommonKeyGesture"/>.
        /// </summary>
        public static CommonKeyGesture Instance
        {
            get
            {
                // Only the null case takes the lock; once the field is set, reads return it
                // without locking.
                if (instance == null)
                {
                    lock (lockObj)
                    {
                        instance = new CommonKeyGesture();
                    }
                }

                return instance;
            }
        }

        /// <summary>
        /// Get Size 1 keygesture
        /// </summary>
        public KeyGesture Size1KeyGuster
        {
            get
            {
                return size1KeyGuster;
            }
        }
        
        /// <summary>
        /// Get Size 2 keygesture
        /// </summary>
        public KeyGesture Size2KeyGuster
        {
            get
            {
                return size2KeyGuster;
            }
        }

        /// <summary>
        /// Get Size 3 keygesture
        /// </summary>
        public KeyGesture Size3KeyGuster
        {
            get
            {
                return size3KeyGuster;
            }
        }

        /// <summary>
        /// Get Size 4 keygesture
        /// </summary>
        public KeyGesture Size4KeyGuster
        {
            get
            {
                return size4KeyGuster;
            }
        }
        
        /// <summary>
        /// Get Autopair ccypair 1 keygesture
        /// </summary>
        public KeyGesture AutoCcyPair1KeyGuster
        {
            get
            {
                return autoCcyPair1KeyGuster;
            }
        }

        /// <summary>
        /// Get Autopair ccypair 2 keygesture
        /// </summary>
        public KeyGesture AutoCcyPair2KeyGuster
        {
            get
            {
                return autoCcyPair2KeyGuster;
            }
        }

        /// <summary>
        /// Get Autopair ccypair 3 keygesture
        /// </summary>
        public KeyGesture AutoCcyPair3KeyGuster
        {
            get
            {
                return autoCcyPair3KeyGuster;
            }
        }

        /// <summary>
        /// Get Custom ccypair 1 keygesture
        /// </summary>
        public KeyGesture CustomCcyPair1KeyGuster
        {
            get
            {
                return customCcyPair1KeyGuster;
            }
        }

        /// <summary>
        /// Get Custom ccypair 2 keygesture
        /// </summary>
        public KeyGesture CustomCcyPair2KeyGuster
        {
            get
            {
                return customCcyPair2KeyGuster;
            }
        }

        /// <summary>
        /// Get Custom ccypair 3 keygesture
        /// </summary>
        public KeyGesture CustomCcyPair3KeyGuster
        {
            get
            {
                return customCcyPair3KeyGuster;
            }
        }

        #endregion
    }
}
