using System;
using CYDANEX;

namespace Example
{
    /// <summary>
    /// Parses one IMAP FETCH response read from standard input and prints its fields, then asks a
    /// SecurHandler for its ID as the client SDK would.
    /// </summary>
    class Program
    {
        static void Main()
        {
            AOLImapMailMessage message = new AOLImapMailMessage();
            message.ParseMessage(Console.In.ReadToEnd());
            Console.WriteLine("UID:     " + message.UID);
            Console.WriteLine("Date:    " + message.date);
            Console.WriteLine("Subject: " + message.subject);
            Console.WriteLine("Sender:  " + message.sender);
            Console.WriteLine("Body:    " + message.body);

            AOLCLIENTLib.IAolSecuID secuID = new SecurHandler();
            Console.WriteLine("Security ID: " + secuID.SecuNotification());
        }
    }
}
