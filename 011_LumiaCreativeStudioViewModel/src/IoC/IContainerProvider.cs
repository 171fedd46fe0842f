using Autofac;
using System.Windows;

namespace Lumia.CreativeStudio.ViewModel.IoC
{
    /// <summary>
    /// Interface that provides the container.
    /// </summary>
    public interface IContainerProvider
    {
        /// <summary>
        /// Gives access to the Autofac container.
        /// </summary>
        Container Container { get;}
    }
}
