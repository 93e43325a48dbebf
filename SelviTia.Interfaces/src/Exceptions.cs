/*
 * Defines exception types whose Message property returns text built once in the constructor
 * instead of the base Exception message. Each keeps its own string field and overrides Message to
 * return it, filling any placeholders from constructor arguments.
 */
using System;

namespace SelviTia.Interfaces
{
    public class InvalidConnectionException : Exception
    {
        string _Message = "Method isn't available until a successful connection is established to the module.  Use the Connect() method to establish a connection.";
        public InvalidConnectionException()
        {
        }

        public override string Message
        {
            get { return _Message; }
        }
    }

    public class ReflashInProgressException : Exception
    {
        string _Message = "A reflash session is in progress.";
        public ReflashInProgressException()
        {
        }

        public override string Message
        {
            get { return _Message; }
        }
    }

    public class InvalidDLLPathException : Exception
    {
        string _Message = "Unable to initialize the library with the dll path provide (reason: {0}).";
        
        public InvalidDLLPathException(string Reason)
        {
            // The template is overwritten with the formatted result, so {0} holds Reason. A null
            // Reason formats as empty text.
            _Message = string.Format(_Message, Reason);
        }

        public override string Message
        {
            get { return _Message; }
        }
    }

    public class UnableToConnectException : Exception
    {
        /// <summary>
        /// Line breaks here are literal \n characters, not Environment.NewLine.
        /// </summary>
        string _Message = "Unable to connect to the module using\n toolAddress={0}, ecuAddress={1}, accessLevel={2}\n\nReason:\n {3}";

        public UnableToConnectException(int toolAddress, int ecuAddress, int accessLevel, string Reason)
        {
            _Message = string.Format(_Message, toolAddress, ecuAddress, accessLevel, Reason);
        }

        public override string Message
        {
            get { return _Message; }
        }
    }

    public class LVComputeException : Exception
    {
        string _message;
        public LVComputeException(uint proj, uint prod, uint prot, int access, string message = null)
        {
            // The values are formatted as uppercase hex without padding. For example, proj=10,
            // prod=255, prot=1, access=-1 gives "LVC:0xA-0xFF-0x1-0xFFFFFFFF", since a negative
            // int prints as its two's-complement bits.
            _message = string.Format("LVC:0x{0:X}-0x{1:X}-0x{2:X}-0x{3:X}", proj, prod, prot, access);
            // A null or empty message leaves only the code line. Otherwise the message follows on
            // a new line.
            if (!string.IsNullOrEmpty(message))
                _message += Environment.NewLine + message;
        }

        public override string Message
        {
            get
            {
                return _message;
            }
        }
    }
}
