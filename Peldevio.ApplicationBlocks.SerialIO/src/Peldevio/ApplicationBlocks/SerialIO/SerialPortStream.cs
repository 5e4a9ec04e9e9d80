using System;
using System.IO;
using System.Collections;

namespace Peldevio.ApplicationBlocks.SerialIO
{	
	// $<summary>
	// $	Exceptions relating to opening an invalid port
	// $</summary>
	public class TInvalidPortNumberException : System.ApplicationException {}

	// $<summary>
	// $	Exception thrown when port is already in use
	// $</summary>
	public class TPortInUseException : System.ApplicationException {}
	
	// $<summary>
	// $	Exception thrown when port not respondig to IOCTL calls
	// $</summary>
	public class TSerialPortException : System.ApplicationException {}
	
	// $<summary>
	// $	Exception thrown when port not open
	// $</summary>
	public class TPortNotOpenedException : System.ApplicationException {}

	// $<summary>
	// $	Exception thrown when invalid parameter for port settings found
	// $</summary>
	public class TInvalidParameterException : System.ApplicationException {}

	// $<summary>
	// $	Serial port baud rate
	// $</summary>
	public enum TBaudRate {
		/// <summary>
		/// These are the driver's rate codes, not rates in baud. ChangeSettings passes them through
		/// unchanged.
		/// </summary>
		BAUD115200	= 16,	// 115200 Hz
		BAUD57600	= 15,	//  57600 Hz ...
		BAUD38400	= 14,	//  38400 Hz
		BAUD19200	= 13,	//  19200 Hz
		BAUD9600	= 12,	//   9600 Hz
		BAUD7200	= 11,	//   7200 Hz
		BAUD4800	= 10,	//   4800 Hz
		BAUD2400	= 9,	//   2400 Hz
		BAUD1800	= 8,	//   1800 Hz
		BAUD1200	= 7,	//   1200 Hz
		BAUD600		= 6,	//    600 Hz
		BAUD300		= 5,	//    300 Hz
		BAUD150		= 4,	//    150 Hz
		BAUD134_5	= 3,	//    134.5 Hz - baud rate used by the lousy IBM 3270
		BAUD110		= 2,	//    110 Hz
		BAUD75		= 1,	//     75 Hz
		BAUD50		= 0		//     50 Hz
	}
	
	// $<summary>
	// $	Serial port stop bits
	// $</summary>
	public enum TStopBits {
		/// <summary>
		/// The stop bit, parity and data bit values are ORed into one mode value, so their bits
		/// must not overlap.
		/// </summary>
		STOPBITS1	= 0x00,
		STOPBITS2	= 0x04
	}
	
	// $<summary>
	// $	Serial port parity bits
	// $</summary>
	public enum TParity {
		PARITYNONE	= 0x00,
		PARITYODD	= 0x08,
		PARITYEVEN	= 0x18,
		PARITYMARK	= 0x28,
		PARITYSPACE	= 0x38
	}

	// $<summary>
	// $	Serial port data bits
	// $</summary>
	public enum TDataBits {
		DATABITS5	= 0x00,
		DATABITS6	= 0x01,
		DATABITS7	= 0x02,
		DATABITS8	= 0x03
	}

	internal delegate void TByteReadyDelegate(int port);

	internal delegate void TByteReadyEventHandler();

	// $<summary>
	// $	For given type of key object (for now int as key)
    // $	provides mechanism to get object's hash value.
	// $</summary>
	public class TKeyObject 
	{
		/// <summary>
		/// Both the Hashtable lookup and TKeyComparer depend on this value.
		/// </summary>
		private int m_keyInternal;

		public int m_key
		{
			get { return m_keyInternal; }
			set { m_keyInternal = value; }
		}

        // $<summary>
        // $	Since there is one more indirect level in m_ByteListeners
        // $	hashtable key is object rather than value type(int), we have 
        // $	to create mechanism to give hash value of the object which is the 
        // $	actual key (m_key).
        // $</summary>
		public override int GetHashCode()
		{
			// This places equal port numbers in the same bucket, and TKeyComparer then decides
			// equality. Without this override, each new key object would hash differently and
			// NextByte would never find an entry.
			return m_keyInternal;
		}
	}

	// $<summary>
	// $	For given type of key object (for now int as key)
    // $	provides mechanism to get object by its hash value.
	// $</summary>
    public class TKeyComparer : System.Collections.IComparer
    {
        // $<summary>
        // $	Concrete class implements this method 
        // $	(from IComparer interface) providing search mechanism 
        // $	of object by its hash value.
        // $</summary>
        public virtual int Compare(object x, object y)
        {
            TKeyObject KeyX = (TKeyObject)x;
            TKeyObject KeyY = (TKeyObject)y;

            // The Hashtable only checks for 0, meaning equal. The sign of any other result does
            // not matter for lookups.
            if (KeyX.m_key == KeyY.m_key)    
                return 0;
            else
            {
                Int32 cmpResult = -1;

                // Ties are already handled above, so this gives 1 when x is greater and -1
                // otherwise.
                if (KeyX.m_key >=  KeyY.m_key)
                    cmpResult = -cmpResult;

                return (cmpResult);
            }
        }
    }

	// $<summary>
	// $	Exception thrown when write attempts timeouts
	// $</summary>
	public class TWriteTimeoutException : System.ApplicationException {}

	// $<summary>
	// $	Wraps up a serial port as a stream of the System.IO namespace
	// $</summary>
	public partial class TSerialPortStream : System.IO.Stream
	{
        public delegate void ByteAvailableHandler();
		/// <summary>
		/// Maps port number keys to TByteReadyDelegate values. It is static so that the static
		/// NextByte can reach listeners for every port.
		/// </summary>
		private static System.Collections.Hashtable m_ByteListeners;        
        private int m_portNumber;

		#region [PUBLIC EVENTS]
        // $<summary>
        // $	The event, when raised, indicates that there is data waiting 
        // $	in the buffer.
        // $</summary>
        public event ByteAvailableHandler ByteAvailable;
		#endregion
	
		#region [INTERNAL]
		static TSerialPortStream() 
		{
			// A null hash provider makes the table use TKeyObject.GetHashCode, and the comparer
			// replaces Equals. Lookups therefore match by port number and not by object identity.
			m_ByteListeners = new System.Collections.Hashtable(null, new TKeyComparer());
		}

		// $<summary>
		// $	CTOR 
		// $</summary>
		public TSerialPortStream()
		{
            ByteAvailable = null;
			// The defaults are port 1, 9600 baud, 7 data bits, 1 stop bit and even parity.
			OpenPort(1, TBaudRate.BAUD9600, TDataBits.DATABITS7, TStopBits.STOPBITS1, TParity.PARITYEVEN);
		}
		
		// $<summary>
		// $	CTOR 
		// $</summary>
		public TSerialPortStream
            (    
                int portNumber, 
                TBaudRate baud, 
                TDataBits dataBits, 
                TStopBits stopBits, 
                TParity parity
            )
		{
            ByteAvailable = null;
			OpenPort(portNumber, baud, dataBits, stopBits, parity);
		}

        // $<summary>
        // $	Streamed port object provides read-write access to port
        // $</summary>
        public override System.Boolean CanRead 
        { 
            // U1 marshals the bool as a single byte if the getter is called from native code.
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            get { return true; }
        }

        // $<summary>
        // $	No seek of reading of writting position in the port
        // $</summary>
        public override System.Boolean CanSeek 
        { 
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            get { return false; } 
        }

        // $<summary>
        // $	Port is always good to write.
        // $</summary>
        public override System.Boolean CanWrite 
        { 
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            get { return true; } 
        }

        // $<summary>
        // $	Port has no length
        // $</summary>
        public override System.Int64 Length
        {
            get { throw new System.NotSupportedException("Serial ports do not support seeking"); }
        }

        // $<summary>
        // $	There is no position since there is no seeking
        // $</summary>
        public override long Position
        {
            get
            {
                throw new System.NotSupportedException("Serial ports do not support seeking");
            }
            set
            {
                throw new System.NotSupportedException("Serial ports do not support seeking");
            }
        }

        // $<summary>
        // $	Closes the port and write out (empty) any bytes left in the send buffer
        // $</summary>
        public override void Close()
        {
            Int32 nResult;

            // Only timeout and invalid port results raise exceptions. Any other return value is
            // not treated as an error.
            nResult = Module.sio_close(m_portNumber);

            switch(nResult)
            {
                case -8: // TIMEOUT
                    throw new TSerialPortException();

                case -1:
                    throw new TInvalidPortNumberException();
            }
        }

        // $<summary>
        // $	Empties both the send and the receive buffer, dropping their bytes
        // $</summary>
        public override void Flush()
        {
            Int32 nResult;

            // Maximum number to clean both: send and receive buffers
            nResult = Module.sio_flush(m_portNumber, 2);

            switch(nResult)
            {
                case -8: // TIMEOUT
                    throw new TSerialPortException();

                case -7: // INVALIDPARM
                    throw new TInvalidParameterException();

                case -1:
                    throw new TInvalidPortNumberException();
            }
        }
        
        // $<summary>
        // $	Since ports could not have position, there is no seek reading.
        // $</summary>
        public override long Seek(long offset, System.IO.SeekOrigin origin)
        {
            throw new System.NotSupportedException("Serial ports do not support seeking");
        }

        // $<summary>
        // $	Since ports do not have a length, there is no way to control it.
        // $</summary>
        public override void SetLength(long value)
        {
            throw new System.NotSupportedException("Serial ports do not support seeking");
        }	

        // $<summary>
        // $	Changes the baud rate and number of data bits parity mode of an opened port
        // $</summary>
        /// <param name="baud">New baud rate.</param>
        /// <param name="dataBits">New number of data bits.</param>
        /// <param name="stopBits">New number of stop bits.</param>
        /// <param name="parity">New parity mode.</param>
        public void ChangeSettings(TBaudRate baud, TDataBits dataBits, TStopBits stopBits, TParity parity)
        {
            Int32 nResult;
            Int32 mode;

            // Combine parity, data bits and stop bits into one mode value
            mode = (Int32)dataBits | (Int32)stopBits | (Int32)parity;

            // Handover the baudrate parity, data bits and stop bits to the hidden port driver
            nResult = Module.sio_ioctl(m_portNumber, (Int32)baud, mode);

            switch(nResult)
            {
                case -8: // TIMEOUT
                    throw new TSerialPortException();

                case -7: // INVALIDPARM
                    throw new TInvalidParameterException();

                // Here -1 is reported as "not opened", while the other methods report it as an
                // invalid port.
                case -1:
                    throw new TPortNotOpenedException();
            }
        }

        // $<summary>
        // $	Sets new baud rate without reopening a port.
        // $</summary>
        /// <param name="baudRate">New baud rate.</param>
        public void SetBaud(Int32 baudRate)
        {
            // baudRate goes straight to sio_baud without any mapping, so it is not converted to or
            // from a TBaudRate value.
            Int32 nResult;

            // Just give the baud rate to the hidden port driver            
            nResult = Module.sio_baud(m_portNumber, baudRate);

            switch (nResult)
            {
                case -8:
                    throw new TSerialPortException();

                case -1:
                    throw new TInvalidPortNumberException();
            }
        }

        // $<summary>
        // $	Returns the number of bytes available in the receive buffer
        // $</summary>
        /// <returns>Number of bytes in buffer.</returns>
        public Int32 GetNumberAvailableBytes()
        {
            Int32 nResult;

            nResult = Module.sio_iqueue(m_portNumber);

            switch(nResult)
            {
				case -8: // TIMEOUT
					throw new TSerialPortException();

                case -1: 
                    throw new TInvalidPortNumberException();

                // Any result that is not an error is the count of waiting bytes, and 0 means the
                // receive buffer is empty.
                default:
                    return nResult;
            }
        }

        // $<summary>
        // $	Routine required by callbakcs | or dispatches to subscribers
        // $</summary>
        public static void NextByte(Int32 port)
        {
            // A fresh key object is enough because matching goes through hash code and comparer,
            // not object identity.
            TKeyObject keyObject = new TKeyObject();
            keyObject.m_key = port;
            // A port with no listener entry is ignored. An entry that is not a TByteReadyDelegate
            // would throw InvalidCastException when cast.
            if (m_ByteListeners.ContainsKey(keyObject))
                ((TByteReadyDelegate)m_ByteListeners[keyObject])(port);
        }

        private void HandleByteReadyEvent()
        {
            raise_ByteAvailable();
        }

        // $<summary>
        // $	Calback only.
        // $</summary>
        private void ByteReady(Int32 port)
        {
            // Implement in own thread.
            TByteReadyEventHandler ByteReadyEventHandler = 
                new TByteReadyEventHandler(this.HandleByteReadyEvent);

            // BeginInvoke runs the handler on a thread pool thread, so the driver callback returns
            // without waiting for subscribers.
            ByteReadyEventHandler.BeginInvoke(null, this);
        }

        /// <summary>
        /// Synchronized locks on this instance, so overlapping notifications for one stream reach
        /// subscribers one at a time.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		protected void raise_ByteAvailable()
		{
            // safety first
            if (ByteAvailable != null)
                ByteAvailable();
		}
        #endregion
    }
}
