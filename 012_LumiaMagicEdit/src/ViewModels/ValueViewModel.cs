using Lumia.AppTk.Framework.Core;

namespace Lumia.MagicEdit.ViewModels
{
    /// <summary>
    /// Bindable holder for a single value; SetProperty raises change notification when the value is
    /// set.
    /// </summary>
    internal class ValueViewModel<Type>  : NotifyPropertyChangedBase
    {
        private Type value;
        public Type Value
        {
            get { return this.value; }
            set { base.SetProperty(ref this.value, value); }
        }
   }

    internal class IntegerViewModel: ValueViewModel<int>
    {
    }

    internal class DoubleViewModel: ValueViewModel<double>
    {
    }

}
