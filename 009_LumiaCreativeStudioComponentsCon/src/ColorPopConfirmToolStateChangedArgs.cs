/*
 * Event data carrying whether the color pop confirm tool is active, plus an associated
 * ColorPopEditingState value.
 */
using System;
using Lumia.CreativeStudio.Model;

namespace Lumia.CreativeStudio.Components.Controls
{
    public class ColorPopConfirmToolStateChangedArgs : EventArgs
    {
        public bool IsActive
        {
            get;
            set;
        }

        public ColorPopEditingState ColorPopEditingState
        {
            get;
            set;
        }
    }
}
