/*
 * Shows a room as a scrolling panel of picture boxes, each half the pixel size of its cached
 * product image, with a tooltip giving the product name plus a handset serial number or a source's
 * port numbers. CreateView builds the controller row with any dedicated amplifier, the handset row
 * unless the room is under RS232 control, and the sources, then calls Draw, which centres the rows
 * and pairs the sources two to a row. Magnify scales the current picture sizes and redraws,
 * Recreate rebuilds everything from the room, and a change raised by the room is passed on as
 * DetailsChanged with this view as the argument.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;

using Peldevio.ApplicationBlocks.Factories;
using Peldevio.ApplicationBlocks.FormsAndControls.Magnifier;

namespace Peldevio.Ixtavo.GUI
{
	public sealed class TRoomImageView : IMagnifiable, IDisposable
	{
		/// <summary>
		/// The panel given out through DisplayControl; it survives Recreate, which only replaces
		/// its children.
		/// </summary>
		private Panel m_panel;
		private TRoom m_room;
		/// <summary>
		/// Pictures kept per row for Draw and Magnify; m_controllerPics always starts with the
		/// controller, so index 0 exists once CreateView has run.
		/// </summary>
		private PictureBox[] m_controllerPics;
		private PictureBox[] m_rcuPics;
		private PictureBox[] m_sourcePics;

		public Control DisplayControl
		{
			get { return m_panel; }
		}

		public TRoom Room
		{
			get { return m_room;}
		}

		public event DetailsChangedDelegate DetailsChanged;

		public TRoomImageView(TRoom room)
		{
			if(room == null)
			{
				throw new ArgumentNullException("room");
			}

			// Hooked before CreateView; Dispose removes it, and a new delegate to the same method
			// and target matches the stored one.
			room.RoomChangedEvent += new TRoom.RoomChangedDelegate(RoomDetailsChanged);
			m_room = room;
			CreateView();
		}

		private void CreateView()
		{
			// Only created on the first call, so Recreate reuses the panel the caller already
			// holds.
			if(m_panel == null)
			{
				m_panel = new Panel();
				m_panel.AutoScroll = true;
			}

			/* first the controller pic */
			PictureBox cpic = new PictureBox();
			string imageName = m_room.RoomController.ProductDetails.ImageName;
			Image tmpImage = TImageCache.Instance.GetImage(imageName);
			// The cached image is cast to Bitmap, so a non-Bitmap image throws
			// InvalidCastException, and a null image leaves pic null so the Size read below
			// throws.
			Bitmap pic = (Bitmap)tmpImage;
			cpic.Image = pic;
			cpic.SizeMode = PictureBoxSizeMode.StretchImage;
			// Integer halving: a 241x120 image shows at 120x60.
			cpic.Size = new Size(pic.Size.Width / 2 , pic.Height / 2);			
				
			ToolTip cttip = new ToolTip();
			// Delays are in milliseconds: the tip appears after 100 ms and stays 5 s, and
			// ShowAlways shows it even when the form is not active.
			cttip.AutoPopDelay = 5000;
			cttip.InitialDelay = 100;
			cttip.ReshowDelay = 100;
			cttip.ShowAlways = true;
			cttip.SetToolTip(cpic,m_room.RoomController.ProductDetails.ProductName);
			m_panel.Controls.Add(cpic);			

			TController ampDetails = m_room.RoomController.ControllerDetails.DedicatedAmplifier;
			if (ampDetails != null)
			{
				PictureBox apic = new PictureBox();
				imageName = ampDetails.ProductDetails.ImageName;
				tmpImage = TImageCache.Instance.GetImage(imageName);
				pic = (Bitmap)tmpImage;
				apic.Image = pic;
				apic.SizeMode = PictureBoxSizeMode.StretchImage;
				apic.Size = new Size(pic.Width / 2 , pic.Height / 2);			
				
				ToolTip attip = new ToolTip();
				attip.AutoPopDelay = 5000;
				attip.InitialDelay = 100;
				attip.ReshowDelay = 100;
				attip.ShowAlways = true;
				attip.SetToolTip(apic,ampDetails.ProductDetails.ProductName);
				m_panel.Controls.Add(apic);			
				
				m_controllerPics = new PictureBox[] {cpic,apic};
			}
			else
			{
				m_controllerPics = new PictureBox[1] {cpic};
			}

			// Handsets are skipped under RS232 control, but m_rcuPics is still set to an empty
			// array so Draw and Magnify can read its Length.
			if(!m_room.RS232Control)
			{
				/* and the rcu's */
				int nbrRcus = m_room.RcuList.Count;
				m_rcuPics = new PictureBox[nbrRcus];
				for(int i = 0; i < nbrRcus; i++)
				{
					PictureBox rpic = new PictureBox();
					rpic.SizeMode = PictureBoxSizeMode.StretchImage;
					imageName = m_room.RcuList[i].ProductDetails.ImageName;
					tmpImage = TImageCache.Instance.GetImage(imageName);
					pic = (Bitmap)tmpImage;
					rpic.Image = pic;
					rpic.Size = new Size(pic.Width / 2 , pic.Height / 2);			

					ToolTip rttip = new ToolTip();
					rttip.AutoPopDelay = 5000;
					rttip.InitialDelay = 100;
					rttip.ReshowDelay = 100;
					rttip.ShowAlways = true;
					string serialNumber = string.Empty;
					// Only the first advanced property is checked, its key compared ignoring case;
					// on a match its value is added to the tooltip in square brackets.
					if(m_room.RcuList[i].RcuDetails.AdvancedPropertiesList.Count > 0)
					{
						TKeyValuePair kvList = (TKeyValuePair)m_room.RcuList[i].RcuDetails.AdvancedPropertiesList[0];
						if (kvList != null && string.Compare(kvList.Key,"SerialNumber",true) == 0)
						{
							serialNumber = " [" + kvList.Value.ToString() + "]";
						}
					}
					rttip.SetToolTip(rpic,m_room.RcuList[i].ProductDetails.ProductName + serialNumber);
					m_panel.Controls.Add(rpic);	

					m_rcuPics[i] = rpic;		
				}
			}
			else
			{
				m_rcuPics = new PictureBox[0];
			}

			/* lastly the sources */
			int nbrSources = m_room.AllSources.Count;
			m_sourcePics = new PictureBox[nbrSources];

			for(int i = 0; i < nbrSources; i++)
			{
				TSourceDevice source = (TSourceDevice)m_room.AllSources[i];
				PictureBox spic = new PictureBox();
				imageName = source.ProductDetails.ImageName;
				tmpImage = TImageCache.Instance.GetImage(imageName);
				pic = (Bitmap)tmpImage;
				spic.Image = pic;
				spic.SizeMode = PictureBoxSizeMode.StretchImage;
				spic.Size = new Size(pic.Width / 2 , pic.Height / 2);			

				ToolTip sttip = new ToolTip();
				sttip.AutoPopDelay = 5000;
				sttip.InitialDelay = 100;
				sttip.ReshowDelay = 100;
				sttip.ShowAlways = true;
				string portNr = string.Empty;
				string portNrOut;
				// The room returns -1 for a source on no port, shown as "-"; with an amplifier, a
				// source only on controller port 2 gets " [2:-]".
				portNrOut = m_room.GetPortNumber(source).ToString();
				if(portNrOut == "-1")
				{
					portNrOut = "-";
				}
				string portNrSource = string.Empty;
				if(m_room.RoomController.ControllerDetails.DedicatedAmplifier != null)
				{
					portNrSource = m_room.GetDedicatedAmplifierPortNumber(source).ToString();
					if(portNrSource.CompareTo("-1") == 0)
					{
						portNrSource = "-";
					}
					portNr = " [" + portNrOut + ":" + portNrSource + "]";
				}
				else
				{
					portNr = " [" + portNrOut + "]";
				}
				sttip.SetToolTip(spic,source.ProductDetails.ProductName + portNr);
				m_panel.Controls.Add(spic);	

				m_sourcePics[i] = spic;		
			}
			// Draw runs here too, so a later Draw or Magnify from Recreate moves pictures that
			// were already placed once.
			Draw();
		}

		public void Magnify(double magnification)
		{
			/* controllers */
			for(int i = 0; i < m_controllerPics.Length ; i++)
			{
				// Each call scales the current size, so calls compound: 1.5 twice gives 2.25
				// times, truncated at every step.
				m_controllerPics[i].Size = new Size((int)(m_controllerPics[i].Size.Width * magnification),(int)(m_controllerPics[i].Size.Height * magnification));
			}

			/* rcu's */
			for(int i = 0; i < m_rcuPics.Length ; i++)
			{
				m_rcuPics[i].Size = new Size((int)(m_rcuPics[i].Size.Width * magnification),(int)(m_rcuPics[i].Size.Height * magnification));
			}

			/* sources */
			for(int i = 0; i < m_sourcePics.Length ; i++)
			{
				m_sourcePics[i].Size = new Size((int)(m_sourcePics[i].Size.Width * magnification),(int)(m_sourcePics[i].Size.Height * magnification));
			}
			Draw();
		}

		public void Draw()
		{
			// Scroll is reset first so the locations set below are in content coordinates.
			m_panel.AutoScrollPosition = new Point(0 , 0);

			int rcuHeight = 0;
			int sourceHeight = 0;
			if(m_rcuPics.Length > 0)
			{
				rcuHeight = m_rcuPics[0].Height;
			}
			if(m_sourcePics.Length > 0)
			{
				sourceHeight = m_sourcePics[0].Height;
			}

			// A fifth of the spare height goes above the controllers. Example: panel 400 high,
			// controller 60, handsets 40, sources 50: (400-60-5-40-5-50)/5 = 48, so the handset
			// row is at 48+60+5 = 113.
			int yPos = (m_panel.Height - m_controllerPics[0].Height - 5 /* dist between */ - rcuHeight - 5 /* more space */ - sourceHeight) / 5;
			if (yPos < 0)
			{
				yPos = 0;
			}
			int rcuYPos = yPos + m_controllerPics[0].Height + 5;
			// Starts one source height above the bottom of the handset row, because each new
			// source row first adds its height plus 10; in the example the first row lands at
			// 113+40+10 = 163.
			int sourceYPos = rcuYPos + rcuHeight - sourceHeight;

			int xPos = 0;
			int width = m_controllerPics[0].Width;
			for(int i = 0; i < m_controllerPics.Length ; i++)
			{
				if(i == 0)	
				{
					// The first image is centred for a row whose images all have the first image's
					// width, with 5 pixel gaps; each later image moves right by the previous image's
					// width plus 5.
					xPos =  ((m_panel.Width - (m_controllerPics.Length * width) - ((m_controllerPics.Length - 1) * 5)) / 2) + (i * (width + 5));
				}
				else
				{
					xPos = xPos + m_controllerPics[i - 1].Width + 5;
				}
				if(xPos < 0)
				{
					xPos = 0;
				}
				m_controllerPics[i].Location = new Point(xPos,yPos);
			}

			if(m_rcuPics.Length > 0)
			{
				xPos = 0;
				width = m_rcuPics[0].Width;
				for(int i = 0; i < m_rcuPics.Length ; i++)
				{
					if(i == 0)	
					{
						// Same centring as the controller row.
						xPos =  ((m_panel.Width - (m_rcuPics.Length * width) - ((m_rcuPics.Length - 1) * 5)) / 2) + (i * (width + 5));
					}
					else
					{
						xPos = xPos + m_rcuPics[i - 1].Width + 5;
					}
					if(xPos < 0)
					{
						xPos = 0;
					}
					m_rcuPics[i].Location = new Point(xPos,rcuYPos);
				}
			}

			if(m_sourcePics.Length > 0)
			{
				xPos = 0;
				width = m_sourcePics[0].Width;
				for(int i = 0 ; i < m_sourcePics.Length ; i++)
				{
					// Even indices open a new row centred for two pictures of the first source's
					// width; odd indices sit 5 pixels right of the picture before.
					if(i % 2 == 0)
					{
						xPos =  (m_panel.Width - (2 * width)) / 2;
						sourceYPos = sourceYPos + sourceHeight + 10;
					}
					else
					{
						xPos = xPos + m_sourcePics[i - 1].Width + 5;
					}
					// A negative x, from a panel narrower than the row, is clamped to the left
					// edge.
					if(xPos < 0)
					{
						xPos = 0;
					}				

					m_sourcePics[i].Location = new Point(xPos,sourceYPos);
				}
			}
		}

		private void RoomDetailsChanged(object sender, EventArgs e)
		{
			if(DetailsChanged != null)
			{
				// Passes the view, not the room, so listeners know which view to refresh.
				DetailsChanged(this);
			}
		}

		public void Recreate(double magnification)
		{
			/* clear children of display box */
			ArrayList disposeList = new ArrayList();
			foreach (Control child in m_panel.Controls)
			{
				disposeList.Add(child);
			}
			// Children are copied out before Clear and Dispose so the Controls collection is not
			// changed while it is enumerated.
			m_panel.Controls.Clear();
			foreach (Control child in disposeList)
			{
				child.Dispose();
			}
			disposeList.Clear();
			m_controllerPics = null;
			m_rcuPics = null;
			m_sourcePics = null;
			CreateView();
			// CreateView starts again from half-size pictures, so the magnification is applied
			// once to fresh sizes rather than compounded on the old ones.
			if (magnification != 1.0)
			{
				Magnify(magnification);
			}
			else
			{
				Draw(); 
			}
		}

		public void Dispose()
		{
			GC.SuppressFinalize(this);

			// Removing the handler keeps the room's event from holding on to this view.
			m_room.RoomChangedEvent -= new TRoom.RoomChangedDelegate(RoomDetailsChanged);
			m_room = null;
			m_panel.Dispose();

			PictureBox[] pictureArray = null;
			// Visits the three picture arrays in turn: controllers, handsets, then sources.
			for(int i = 0 ; i < 3 ; i++)
			{
				if(i == 0)
				{
					pictureArray = m_controllerPics;
				}
				if(i == 1)
				{
					pictureArray = m_rcuPics;
				}
				if(i == 2)
				{
					pictureArray = m_sourcePics;
				}
				foreach(PictureBox p in pictureArray)
				{
					p.Dispose();
				}
			}
			m_controllerPics = null;
			m_rcuPics = null;
			m_sourcePics = null;
		}
	}
}
