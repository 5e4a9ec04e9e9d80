/*
 * Checks shared building blocks through xunit facts: the info registry answering from a registered
 * provider, the dynamic-controls form placing controls by layout type, the hex editor's length
 * box, and the image list box's items. TAnswerProvider and TLayoutForm are small types that the
 * facts build on. NewBox gives every placed control the same 100 by 100 size, so positions can be
 * asserted as exact points.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Peldevio.ApplicationBlocks.FormsAndControls;
using Peldevio.ApplicationBlocks.InformationExchange;
using Xunit;

namespace Ixtavo.Tests
{
	/// <summary>
	/// Serves one item, "answer", whose value is always 42; both lookups give null for any other
	/// name.
	/// </summary>
	public class TAnswerProvider : IPeldevioInfoProvider
	{
		[PeldevioInfoItem("answer", false)]
		public int Answer
		{
			get { return 42; }
		}

		public object GetInfoItem(string itemName) { return itemName == "answer" ? (object)Answer : null; }
		public object GetInfoReference(string itemName) { return GetInfoItem(itemName); }
	}

	public class TLayoutForm : TDynamicControlsForm
	{
		/// <summary>
		/// Every test form gets the same 292 by 250 rectangle, so the asserted positions depend
		/// only on the layout type.
		/// </summary>
		public TLayoutForm(LayoutType type) : base(type, new Rectangle(0, 0, 292, 250))
		{
		}
	}

	public class ApplicationBlocksTests
	{
		[Fact]
		public void RegistryAnswersFromProviderAndRefusesUnknownNames()
		{
			TAnswerProvider provider = new TAnswerProvider();
			TPeldevioInfoRegistry.Instance.RegisterItems(provider);

			Assert.Equal(42, (int)TPeldevioInfoRegistry.Instance.GetItem("answer"));
			Assert.ThrowsAny<Exception>(delegate { TPeldevioInfoRegistry.Instance.GetItem("unknown"); });

			// Once the provider is unregistered, even a known name is expected to throw.
			TPeldevioInfoRegistry.Instance.UnregisterItems(provider);
			Assert.ThrowsAny<Exception>(delegate { TPeldevioInfoRegistry.Instance.GetReference("answer"); });
		}

		[Fact]
		public void DynamicControlsArePlacedForTheirLayout()
		{
			TLayoutForm multiColumn = new TLayoutForm(TDynamicControlsForm.LayoutType.MultiColumn);
			Control first = multiColumn.AddControl(NewBox());
			Control second = multiColumn.AddControl(NewBox());
			Control third = multiColumn.AddControl(NewBox());
			Assert.Equal(new Point(0, 0), first.Location);
			// With 100-high boxes the second lands at y 103, and the third, which would reach past
			// the 250 height under them, starts a second column at x 105.
			Assert.Equal(new Point(0, 103), second.Location);
			Assert.Equal(new Point(105, 0), third.Location);

			TLayoutForm singleColumn = new TLayoutForm(TDynamicControlsForm.LayoutType.SingleColumnWithScroll);
			singleColumn.AddControl(NewBox());
			Control lower = singleColumn.AddControl(NewBox());
			Assert.Equal(new Point(0, 103), lower.Location);

			singleColumn.VerticalControlSpacing = 10;
			// Changing the spacing moves a control that is already placed: 100 plus 10 gives y
			// 110.
			Assert.Equal(new Point(0, 110), lower.Location);
		}

		[Fact]
		public void HexEditLengthBoxClearedWhileTypingKeepsTheLength()
		{
			THexEdit hex = new THexEdit();
			hex.CanChangeLength = true;
			hex.Length = 2;
			NumericUpDown length = (NumericUpDown)TestUi.Field(hex, "m_lengthNumericUpDown");
			// An emptied box is expected to leave the length at 2 until a number is typed again.
			length.Text = "";
			Assert.Equal(2, hex.Length);
			length.Text = "3";
			Assert.Equal(3, hex.Length);
		}

		[Fact]
		public void HexEditLengthGoesAsFarAsARaisedMaximum()
		{
			THexEdit hex = new THexEdit();
			// MaxLength is raised before Length is set, so that 300 is within range and kept as it
			// is.
			hex.MaxLength = 300;
			hex.Length = 300;
			Assert.Equal(300, hex.Length);
		}

		[Fact]
		public void ImageListBoxItemsAreEnumeratedAsTheirImages()
		{
			TImageListBox box = new TImageListBox();
			Bitmap image = new Bitmap(4, 4);
			box.Items.Add(image);
			// Enumerating Items gives back the same bitmap object, checked by reference.
			foreach (object item in box.Items)
				Assert.Same(image, item);
		}

		private static Control NewBox()
		{
			Button box = new Button();
			box.Size = new Size(100, 100);
			return box;
		}
	}
}
