using System;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.UI.Xaml.Input;

namespace Lumia.AppTk.Framework.Core
{
    public partial class RelayCommand : RelayCommand<object>
    {
        /// <summary>
        /// With no condition given, the command can always execute.
        /// </summary>
        public RelayCommand(Action execute)
            : this(execute, () => true)
        {
        }
    }
}
