/*
 * Event arguments carrying a message, an error flag and a document index; the constructor sets all
 * three, and afterwards only DocIndex can be changed from outside.
 */
using System;

namespace DalreFen.Core.Events
{
    public class OcrEvent : EventArgs
    {
        public string Msg { get; private set; } = String.Empty;
        public bool IsError { get; private set; } = false;

        public string DocIndex { get; set; } = String.Empty;

        public OcrEvent(string msg, bool is_error, string docIndex)
        {
            this.Msg = msg;
            this.IsError = is_error;
            this.DocIndex = docIndex;
        }
    }
}
