namespace Lumia.CreativeStudio.Model.Contracts
{
    /// <summary>
    /// Common members for Edit operation that supports undo and redo operations
    /// </summary>
    public interface IEditOperation
    {
        /// <summary>
        /// The method determines if the Undo operation is available in this instance.
        /// </summary>
        bool CanUndo();
        
        /// <summary>
        /// The method determines if the Redo operation is available in this instance.
        /// </summary>
        bool CanRedo();

        /// <summary>
        /// The method restores/revert the latest image operation or state
        /// </summary>
        /// <returns>True if operation is success.</returns>
        bool Undo(IEditingContext context);

        /// <summary>
        /// The method inverts last undo operation/state
        /// </summary>
        /// <returns>True if operation is success</returns>
        bool Redo(IEditingContext context);

        /// <summary>
        /// The method collect the latest state/adjustment parameters to a string
        /// </summary>
        /// <returns>Adjustment parameters as a serialized string</returns>
        string Serialize();
    }    
}
