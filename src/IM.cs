/*
 * Stores instant messages for one sender: IM holds a message's text and timestamp, and ImSession
 * keeps IM objects in an ArrayList. Each new message goes to the front of the list, so index 0 is
 * always the one added most recently.
 */
using System;
using System.Collections;

namespace CYDANEX
{
    public class IM : IIM
    {
        public String  m_im;
        public DateTime m_timeStamp;

        #region IIM Members

        public string im
        {
            get
            {
                return m_im;
            }
            set
            {
                m_im = value;
            }
        }

        public DateTime timeStamp
        {
            get
            {
                return m_timeStamp;
            }
            set
            {
                m_timeStamp = value;
            }
        }

        #endregion
    }

    public class ImSession : IImSession
    {
        /// <summary>
        /// Starts as an empty string rather than null until a sender is assigned.
        /// </summary>
        private System.String m_sender = "";
        ArrayList m_Ims = new ArrayList();

        public void addIM(System.String Im, DateTime timeStamp)
        {
            IM anIm = new IM();
            anIm.m_im = Im;
            anIm.m_timeStamp = timeStamp;
            // Inserting at 0 shifts earlier entries up, so getAt(0) returns the latest message and
            // getAt(Count - 1) the oldest.
            m_Ims.Insert(0, anIm);
        }

        #region IImSession Members

        public void addIM(string Im)
        {
            // This overload sets no timestamp, so m_timeStamp keeps the default DateTime value.
            IM anIm = new IM();
            anIm.m_im = Im;
            m_Ims.Insert(0, anIm);
        }

        public string sender
        {
            get
            {
                return m_sender;
            }
            set
            {
                m_sender = value;
            }
        }

        public int Count
        {
            get
            {
                return m_Ims.Count;
            }
        }


        /// <summary>
        /// Get AnIM from the ImSession's IM Coll
        /// </summary>
        public IM getAt(int i)
        {
            // An index outside 0 to Count - 1 throws ArgumentOutOfRangeException.
            return (IM)m_Ims[i];
        }
        #endregion
    }
}
