using System;
using System.Collections;
using System.Drawing;


namespace Peldevio.ApplicationBlocks.FormsAndControls
{
	#region TMultiImageList
	/// <summary>
	/// Holds one ArrayList of images per entry. Every element is checked on Add, and the error
	/// message names the list's type rather than the bad element's.
	/// </summary>
	public class TMultiImageList : TBaseImageList
	{
		public TMultiImageList() {}

		
		/// <summary>This method adds an array list of images to the ArrayList that inherits this class. If the object is of 
		/// type Image, it is attempted to be added to the new local array list and told that an item has been added via an 
		/// event. If all of that is successful, the index of the item is returned.</summary>
		/// <param name="ImageArray">Array list of images to be added to the list.</param>
		/// <returns name="int">Index of the added item.</returns>
		public override int Add(object ImageArray)
		{
			if (ImageArray is ArrayList) 
			{
				ArrayList tmp = (ArrayList) ImageArray;
				for (int i = 0; i < tmp.Count; i++) 
				{
					if (!(tmp[i] is Image)) 
					{
						throw new TUnknownObjectType("List contains an object not of type Image - " + ImageArray.GetType().ToString());
					}
				}
				// The caller's list is stored as it is, so later changes to it show in the
				// control.
				List.Add((ArrayList) ImageArray);
			} 
			else 
			{
				throw new TUnknownObjectType("Cannot cast unknown object type - " + ImageArray.GetType().ToString());
			}

			base.Add(ImageArray);

			return List.Count - 1;
		}

		/// <summary>This method inserts an array list of items at a defined point in an already existing image list. First the boundaries 
		/// to the list are checked to ensure that the image to be added falls within the already defined space. Next it is checked to ascertain 
		/// whether the image is valid. Following all the checks the image is inserted and the new image list control is told that an object 
		/// has been inserted and at which index it was inserted.</summary>
		/// <param name="Index">Index of where to insert the images</param>
		/// <param name="ImageArray">Array List of images which are to be inserted at the specified index</param>
		public override void Insert(int Index, object ImageArray)
		{
			// Only an existing position is accepted; appending needs Add.
			if (Index < 0 || Index >= List.Count) 
			{
				throw new ArgumentOutOfRangeException("Index", Index, "Out of valid range");
			}
			
			// Unlike Add, Insert does not check that the list's elements are Images.
			if (ImageArray is ArrayList) 
			{
				List.Insert(Index, (ArrayList) ImageArray);
			} 
			else 
			{
				throw new TUnknownObjectType("Cannot cast unknown object type - " + ImageArray.GetType().ToString());
			}

			base.Insert(Index, ImageArray);
		}
		
		public override int IndexOf(object ImageArray)
		{
			if (ImageArray is ArrayList) 
			{
				return List.IndexOf((ArrayList) ImageArray);
			} 
			else 
			{
				throw new TUnknownObjectType("Cannot cast unknown object type - " + ImageArray.GetType().ToString());
			}
		}
		
		public override bool Contains(object ImageArray)
		{
			if (ImageArray is ArrayList) 
			{
				return List.Contains((ArrayList) ImageArray);
			} 
			else 
			{
				throw new TUnknownObjectType("Cannot cast unknown object type - " + ImageArray.GetType().ToString());
			}
		}
		
		public override object Item(int Index) 
		{
			// The range check gives an ArgumentOutOfRangeException carrying the bad index.
			if (Index < 0 || Index >= List.Count) 
			{
				throw new ArgumentOutOfRangeException("Index", Index, "Out of valid range");
			}

			try
			{
				return ((ArrayList)List[Index]);
			}
			catch (Exception e)
			{
				throw e;
			}
		}	
		
	}
	#endregion	


}
