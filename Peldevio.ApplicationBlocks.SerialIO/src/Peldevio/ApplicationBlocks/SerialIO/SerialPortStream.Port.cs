using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Peldevio.ApplicationBlocks.SerialIO
{
	/// <summary>
	/// The half of the port stream that opens the port and moves the bytes
	/// </summary>
	public partial class TSerialPortStream
	{
		/// <summary>
		/// The callback handed to the driver. It is kept here for the life of the process so the
		/// collector never frees a delegate the driver may still call.
		/// </summary>
		private static TByteReadyDelegate m_CntIrq = new TByteReadyDelegate(Module.CntIrq);

		/// <summary>
		/// Asks the driver to call func(port) on its own thread once count received bytes wait.
		/// </summary>
		[DllImport("sio7232.dll"), SuppressUnmanagedCodeSecurity]
		private static extern int sio_cnt_irq(int port, TByteReadyDelegate func, int count);

		/// <summary>
		/// Opens the port, applies the settings and routes its byte notifications to this stream
		/// </summary>
		private void OpenPort(int portNumber, TBaudRate baud, TDataBits dataBits, TStopBits stopBits, TParity parity)
		{
			Int32 nResult = Module.sio_open(portNumber);

			switch(nResult)
			{
				case -1:
					throw new TInvalidPortNumberException();

				case -5: // OPENFAIL, the port is held elsewhere
					throw new TPortInUseException();
			}
			if (nResult < 0)
				throw new TSerialPortException();

			m_portNumber = portNumber;
			ChangeSettings(baud, dataBits, stopBits, parity);

			// Replaces the listener of an earlier stream on the same port, which Close leaves behind.
			TKeyObject keyObject = new TKeyObject();
			keyObject.m_key = portNumber;
			m_ByteListeners[keyObject] = new TByteReadyDelegate(ByteReady);

			sio_cnt_irq(portNumber, m_CntIrq, 1);
		}

		/// <summary>
		/// Reads up to count waiting bytes without blocking; returns how many were read
		/// </summary>
		public override unsafe int Read(byte[] buffer, int offset, int count)
		{
			Int32 nResult;

			fixed (byte* pBuffer = buffer)
				nResult = Module.sio_read(m_portNumber, (sbyte*)(pBuffer + offset), count);

			switch(nResult)
			{
				case -8: // TIMEOUT
					throw new TSerialPortException();

				case -1:
					throw new TInvalidPortNumberException();
			}
			return nResult;
		}

		/// <summary>
		/// Writes count bytes to the port's output buffer
		/// </summary>
		public override unsafe void Write(byte[] buffer, int offset, int count)
		{
			Int32 nResult;

			fixed (byte* pBuffer = buffer)
				nResult = Module.sio_write(m_portNumber, (sbyte*)(pBuffer + offset), count);

			switch(nResult)
			{
				case -8: // TIMEOUT
					throw new TSerialPortException();

				case -1:
					throw new TInvalidPortNumberException();
			}
			// The driver took fewer bytes than given: its output buffer stayed full.
			if (nResult < count)
				throw new TWriteTimeoutException();
		}
	}
}
