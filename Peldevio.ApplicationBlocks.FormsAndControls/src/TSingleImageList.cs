using System;
using System.Collections;
using System.Drawing;


namespace Peldevio.ApplicationBlocks.FormsAndControls
{
	#region TSingleImageList
	/// <summary>
	/// Holds one Image per entry. Any other type throws TUnknownObjectType, and a null argument
	/// throws when GetType is called.
	/// </summary>
	public class TSingleImageList : TBaseImageList
	{
		public TSingleImageList() {}

		/// <summary>This method adds an object to the ArrayList that inherits this class. If the object is of type Image, it 
		/// is attempted to be added to the new local array list and told that an item has been added via an event. If all of 
		/// that is successful, the index of the item is returned.</summary>
		/// <param name="anImage">Generic object of which is cast to an image if possible</param>
		/// <returns name="int">Index of the added image</returns>
		public override int Add(object anImage)
		{
			if (anImage is Image) 
			{
				List.Add((Image) anImage);
			} 
			else 
			{
				throw new TUnknownObjectType("Cannot cast unknown object type - " + anImage.GetType().ToString());
			}

			// The event is raised only after the image is stored, so handlers can read it with
			// Item.
			base.Add(anImage);

			return List.Count - 1;
		}


		/// <summary>This method inserts an item at a defined point in an already existing image list. First the boundaries to the list are checked to ensure that 
		/// the image to be added falls within the already defined space. Next it is checked to ascertain whether the image is valid. Following all the checks 
		/// the image is inserted and the new image list control is told that an object has been inserted and at which index it was inserted.</summary>
		/// <param name="Index">Index of where to insert the image</param>
		/// <param name="anImage">Object which is cast to the image for insertion</param>
		public override void Insert(int Index, object anImage)
		{
			// Index must already exist, so Insert cannot append; use Add to put an image at the
			// end.
			if (Index < 0 || Index >= List.Count) 
			{
				throw new ArgumentOutOfRangeException("Index", Index, "Out of valid range");
			}
			
			if (anImage is Image) 
			{
				List.Insert(Index, (Image) anImage);
			} 
			else 
			{
				throw new TUnknownObjectType("Cannot cast unknown object type - " + anImage.GetType().ToString());
			}

			base.Insert(Index, anImage);
		}

		/// <summary>
		/// Passing anything but an Image throws rather than returning -1.
		/// </summary>
		public override int IndexOf(object OneImage)
		{
			if (OneImage is Image) 
			{
				return List.IndexOf((Image) OneImage);
			} 
			else 
			{
				throw new TUnknownObjectType("Cannot cast unknown object type - " + OneImage.GetType().ToString());
			}
		}
		
		public override bool Contains(object anImage)
		{
			if (anImage is Image) 
			{
				return List.Contains((Image) anImage);
			} 
			else 
			{
				throw new TUnknownObjectType("Cannot cast unknown object type - " + anImage.GetType().ToString());
			}
		}
		
		/// <summary>
		/// An out-of-range index throws from List.
		/// </summary>
		public override object Item(int Index) 
		{
			// Throws an unhandled exception on failure - defined by the class

			return List[Index];
		}
 		
	}
	#endregion	
}
