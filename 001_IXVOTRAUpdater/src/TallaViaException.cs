/*
 * Exception that carries a numeric code beside its message; ControllerUpdater.Execute copies that
 * code into its logged ErrorMessage.
 */
using System;

namespace IXVOTRA.Updater
{
    internal class TallaViaException : Exception
    {
        private int exceptionCode;
        /// <summary>
        /// With this constructor the code keeps its default of 0.
        /// </summary>
        public TallaViaException(string message) : base(message)
        {
        }

        public TallaViaException(int code, string message) : base(message)
        {
            exceptionCode = code;
        }

        public int ExceptionCode 
        {
            get
            {
                return exceptionCode;
            }
            set
            { 
                exceptionCode = value;
            }
        }
    }
}
