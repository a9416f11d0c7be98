/*
 * Event data holding a message and a list of exceptions.
 */
using System;
using System.Collections.Generic;

namespace SELVEVIK.Controllers.Data
{
    public class FailedGeneratingSurfaceEventArgs : EventArgs
    {
        public List<Exception> Exceptions;
        public string Message;


        public FailedGeneratingSurfaceEventArgs()
        {
            // Exceptions starts as an empty list rather than null; Message stays null until it is
            // set.
            this.Exceptions = new List<Exception>();
        }


    }
}
