/*
 * Holds one log entry, stamped with the local time when it is built, and formats it as a single
 * line.
 */
using System;

namespace SLDStatus
{
    public class MessageDef
    {
        public MessageDef(string titleString, string message)
        {
            DateTimeMessage = DateTime.Now;
            Title = titleString;
            Message = message;
        }

        DateTime DateTimeMessage { get; set; }
        public string Title { get; set; }
        string Message { get; set; }

        /// <summary>
        /// This is a property, so it is read without parentheses.
        /// </summary>
        public string ToString
        {
            get { return $"{DateTimeMessage}: {Title}: {Message}"; }
        }
    }
}
