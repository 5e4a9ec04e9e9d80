/*
 * Sends an XML document to a unit over port 13 with TXmlUploader and reads back what the unit
 * holds through the sio_sim_xml hook. The uploader's progress and timeout callbacks both set one
 * event, and Transfer waits up to 20 seconds on it. The test expects unit id 7 to receive the
 * document intact and id 5 to time out.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Xml;
using Peldevio.Ixtavo.Uploader;
using Xunit;

namespace Ixtavo.Tests
{
	/// <summary>
	/// The XML transfer against the sio7232 stand-in, on a port no other test uses.
	/// </summary>
	public class SerialTests
	{
		/// <summary>
		/// Stand-in hook: the last XML document a unit received completely.
		/// </summary>
		[DllImport("sio7232.dll")]
		private static extern int sio_sim_xml(int port, string id, StringBuilder buffer, int length);

		/// <summary>
		/// Set either when progress reaches 100 or on timeout; Transfer resets it before each send.
		/// </summary>
		private ManualResetEvent m_Done = new ManualResetEvent(false);
		/// <summary>
		/// Never cleared between transfers, so the first assert relies on the fresh instance xUnit
		/// creates for each test.
		/// </summary>
		private string m_Timeout;

		private void Progress(object sender, TProgressEventArgs e)
		{
			if (e.Progress == 100)
				m_Done.Set();
		}

		private void Timeout(object sender, TTimeoutEventArgs e)
		{
			m_Timeout = e.Message;
			m_Done.Set();
		}

		/// <summary>
		/// Writes the document into the uploader, then sends it on the port. The test fails if
		/// neither callback fires within 20 seconds.
		/// </summary>
		private void Transfer(XmlDocument table, string id, int port)
		{
			m_Done.Reset();
			TXmlUploader uploader = new TXmlUploader(id, new ProgressUpdate(Progress), new HandleTimeout(Timeout));
			table.Save(uploader);
			uploader.SendData(port);
			Assert.True(m_Done.WaitOne(20000));
		}

		[Fact]
		public void XmlTransferLeavesTheDocumentWithTheUnitAndTimesOutWithoutOne()
		{
			// Set before the first transfer on port 13.
			Environment.SetEnvironmentVariable("SIO7232_PORT13", "IRT:7");
			XmlDocument table = new XmlDocument();
			// The key id contains an apostrophe and a dollar sign, so the OuterXml comparison
			// checks that these characters arrive unchanged.
			table.LoadXml("<IRTrans><source id=\"0\" commandSet=\"12\" flashers=\"1,3\"><sequences>"
				+ "<sequence command=\"16\" numberScheme=\"0\"><key id=\"it's $5\" emitTime=\"300\" />"
				+ "</sequence></sequences></source></IRTrans>");

			Transfer(table, "7", 13);
			StringBuilder held = new StringBuilder(4096);
			// The capacity is passed as the buffer length.
			sio_sim_xml(13, "7", held, held.Capacity);
			XmlDocument received = new XmlDocument();
			received.LoadXml(held.ToString());
			Assert.Null(m_Timeout);
			Assert.Equal(table.OuterXml, received.OuterXml);

			// Id 5 gets no answer, so the timeout callback supplies its message and sets the
			// event.
			Transfer(table, "5", 13);
			Assert.Equal("Communications have timed out", m_Timeout);
		}
	}
}
