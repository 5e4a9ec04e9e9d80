/*
 * Declares entry points into sio7232.dll that the serial port stream uses to open, configure,
 * flush, query, read, write and close ports. Each returns an int status, and the stream turns -1,
 * -7 and -8 into exceptions. CntIrq passes a port number on to the stream's static dispatcher.
 */
using System.Runtime.InteropServices;
using System.Security;

internal unsafe class Module {

	[DllImport("sio7232.dll"), SuppressUnmanagedCodeSecurity]
	public static extern int sio_close(int port);
	[DllImport("sio7232.dll"), SuppressUnmanagedCodeSecurity]
	public static extern int sio_flush(int port, int func);
	[DllImport("sio7232.dll"), SuppressUnmanagedCodeSecurity]
	public static extern int sio_baud(int port, int speed);
	[DllImport("sio7232.dll"), SuppressUnmanagedCodeSecurity]
	public static extern int sio_iqueue(int port);
	[DllImport("sio7232.dll"), SuppressUnmanagedCodeSecurity]
	public static extern int sio_read(int port, sbyte* buffer, int length);
	[DllImport("sio7232.dll"), SuppressUnmanagedCodeSecurity]
	public static extern int sio_write(int port, sbyte* buffer, int length);
	[DllImport("sio7232.dll"), SuppressUnmanagedCodeSecurity]
	public static extern int sio_ioctl(int port, int baud, int mode);
	[DllImport("sio7232.dll"), SuppressUnmanagedCodeSecurity]
	public static extern int sio_open(int port);

    /// <summary>
    /// Does nothing unless a delegate is registered under this port's key in the shared listener
    /// table.
    /// </summary>
    public static void CntIrq(int port) {
        Peldevio.ApplicationBlocks.SerialIO.TSerialPortStream.NextByte(port);
	}
}
