using System;

namespace CYDANEX
{
    /// <summary>
    /// One instant message: its text and the time it was received.
    /// </summary>
    public interface IIM
    {
        string im
        {
            get;
            set;
        }

        DateTime timeStamp
        {
            get;
            set;
        }
    }
}
