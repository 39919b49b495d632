namespace CYDANEX
{
    /// <summary>
    /// The instant messages exchanged with one sender, newest first.
    /// </summary>
    public interface IImSession
    {
        void addIM(string Im);

        string sender
        {
            get;
            set;
        }

        int Count
        {
            get;
        }

        /// <summary>
        /// Returns the IM at index i, where 0 is the newest.
        /// </summary>
        IM getAt(int i);
    }
}
