using System.Runtime.InteropServices;
using System.Security;

/// <summary>
/// Declarations for the native serial driver. Every port call takes the port number first and
/// returns an int that callers check against negative codes such as -1 and -8.
/// </summary>
internal unsafe class Module {

	[DllImport("sio7232.dll"), SuppressUnmanagedCodeSecurity]
	public static extern int sio_close(int p0);
	[DllImport("sio7232.dll"), SuppressUnmanagedCodeSecurity]
	public static extern int sio_flush(int p0, int p1);
	[DllImport("sio7232.dll"), SuppressUnmanagedCodeSecurity]
	public static extern int sio_baud(int p0, int p1);
	[DllImport("sio7232.dll"), SuppressUnmanagedCodeSecurity]
	public static extern int sio_iqueue(int p0);
	[DllImport("sio7232.dll"), SuppressUnmanagedCodeSecurity]
	public static extern void delete(void* p0);
	[DllImport("sio7232.dll"), SuppressUnmanagedCodeSecurity]
	public static extern int sio_read(int p0, sbyte* p1, int p2);
	[DllImport("sio7232.dll"), SuppressUnmanagedCodeSecurity]
	public static extern void* @new(uint p0);
	[DllImport("sio7232.dll"), SuppressUnmanagedCodeSecurity]
	public static extern void Sleep(uint p0);
	[DllImport("sio7232.dll"), SuppressUnmanagedCodeSecurity]
	public static extern int sio_write(int p0, sbyte* p1, int p2);
	[DllImport("sio7232.dll"), SuppressUnmanagedCodeSecurity]
	public static extern int sio_ioctl(int p0, int p1, int p2);
	[DllImport("sio7232.dll"), SuppressUnmanagedCodeSecurity]
	public static extern int sio_open(int p0);
	[DllImport("sio7232.dll"), SuppressUnmanagedCodeSecurity]
	public static extern int b(void* p0, uint p1, void* p2);

    /// <summary>
    /// Forwards a driver notification for a port to the managed listener table. It runs on whatever
    /// thread the driver calls it from.
    /// </summary>
    public static void CntIrq(int port) {
        Peldevio.ApplicationBlocks.SerialIO.TSerialPortStream.NextByte(port);
	}
}
