using System;
using System.Collections;
using System.Drawing;
using System.IO;
using Peldevio.ApplicationBlocks.DataStore;

namespace Peldevio.ApplicationBlocks.Factories
{
	// MSDN: 
	// Singletons provide better control over initialization than global variables.
	public sealed class TImageCache
	{		
		// Initialisation when first accessed
		// Thread safety is implemented by using double-checked locking
		private static volatile TImageCache m_instance = null;
		/// <summary>
		/// Lock object shared by Instance and Destroy, so creation and teardown of the instance
		/// never interleave.
		/// </summary>
		private static object syncObject = new Object();

		// Only instantiate if requested
		public static TImageCache Instance
		{
			get	
			{
				if (m_instance == null)	
				{
					lock (syncObject)
					{
						if (m_instance == null)
						{
							// Runs once under the lock; the volatile field keeps other threads
							// from seeing a half-built instance before this assignment.
							m_instance = new TImageCache();
						}
					}
				}
				return m_instance;
			}
		}

		// Hashtable to hold image cache
		private Hashtable m_images;
		private Image m_unavailableImage;
		
		// The location in file system where to look for images
		private String m_imageLocation;
		
		// Create the data cache
		public TImageCache()
		{
			// Set image location, by default the script store location
			m_imageLocation = TDataStore.Instance.FullPath;
			
			// Create the main hashtable container
			m_images = new Hashtable();
			
			// Load the unavailable image into the cache
			Stream lStream = this.GetType ().Assembly.GetManifestResourceStream(this.GetType ().Namespace+".Unavailable.bmp");
			m_unavailableImage = Image.FromStream(lStream);
		}
		
		// Convert any relative image names into absolute ones using the set image location
		private String MakeFilenameAbsolute(string relativeName)
		{
			// Relative names are appended to the data folder with no separator, so "/images/a.gif"
			// becomes FullPath + "/images/a.gif".
			if (!Path.IsPathRooted(relativeName))
			{				
				// can't just do a join since sometime the filename comes through as "/DirectSelect/images/blah.gif"...
				relativeName = m_imageLocation + relativeName;
			}
			return relativeName;
		}

		///	Get a bitmap from the file system using a given key
		private Bitmap GetImageByKey (String key, bool provideDefaultIfMissing)
		{
			// The absolute path is the cache key, so two spellings of the same file are cached
			// twice.
			Bitmap lBitmap = (Bitmap)m_images[key];

			if (lBitmap == null)
			{

				try
				{
					// If the file doesn't exist can we just fail silently and return the missing image bitmap?
					if (!File.Exists (key))
					{
						// by default we don't reveal that the bitmap was missing
						if (provideDefaultIfMissing)
						{
							lBitmap = (Bitmap)m_unavailableImage;
						}
						else
						{
							return null;
						}
					}
					else
					{
						// The bitmap keeps its file open while it is cached. A stream is read because
						// Mono's Image.FromFile does not map the backslash paths that File does.
						lBitmap = (Bitmap)Image.FromStream(File.OpenRead(key));
					}

					m_images[key] = lBitmap;
				}
				catch
				{
					if (!provideDefaultIfMissing)
					{
						return null;
					}
					else
					{
						lBitmap = (Bitmap)m_unavailableImage;
					}
				}
			}
			
			// Make sure that the next caller gets an "untouched" version of the image
			return (Bitmap)lBitmap.Clone();
		}
		
		/// <summary>
		/// Gets an image from the cache, transparenting the upper left pixel
		/// </summary>
		/// <param name="filename">The name of the image</param>
		/// <returns>The image</returns>
		public Image GetImage(string filename)
		{
			return GetImage(filename, true);
		}

		/// <summary>
		/// Gets an image from the cache, transparenting the upper left pixel
		/// </summary>
		/// <param name="filename">The name of the image</param>
		/// <returns>The image</returns>
		public Image GetImage(string filename, bool provideDefaultIfMissing)
		{
			Bitmap lBitmap = this.GetImageByKey(MakeFilenameAbsolute(filename), provideDefaultIfMissing);
			if (lBitmap == null)
			{
				return null;
			}
			// Pixel (0,0) is taken as the background colour; every pixel of that colour becomes
			// transparent.
			Color tempColor = lBitmap.GetPixel(0,0);
			lBitmap.MakeTransparent(tempColor);
			return lBitmap;
		}

		/// <summary>
		/// Gets an image from the cache, transparenting the given colour
		/// </summary>
		/// <param name="filename">The name of the image</param>
		/// <param name="color">The color to be used to create transparency in the image</param>
		/// <returns>The image</returns>
		public Image GetImage(string filename, Color color)
		{
			return GetImage(filename, color, true);
		}

		/// <summary>
		/// Gets an image from the cache, transparenting the given colour
		/// </summary>
		/// <param name="filename">The name of the image</param>
		/// <param name="color">The color to be used to create transparency in the image</param>
		/// <returns>The image</returns>
		public Image GetImage(string filename, Color color, bool provideDefaultIfMissing)
		{
			Bitmap lBitmap = this.GetImageByKey(MakeFilenameAbsolute(filename), provideDefaultIfMissing);
			if (lBitmap == null)
			{
				return null;
			}
			// Works on the clone, so the cached bitmap keeps its original colours.
			lBitmap.MakeTransparent(color);
			return lBitmap;
		}
									  
		/// <summary>
		/// Gets an image from the cache, with no transparency
		/// </summary>
		/// <param name="filename">The name of the image</param>
		/// <returns>The image</returns>
		public Image GetOpaqueImage(string filename)
		{
			// Returns the clone unchanged; the caller owns it and should dispose it.
			return this.GetImageByKey(MakeFilenameAbsolute(filename), true);
		}

		/// <summary>
		/// Gets an image from the cache, with no transparency
		/// </summary>
		/// <param name="filename">The name of the image</param>
		/// <returns>The image</returns>
		public Image GetOpaqueImage(string filename, bool provideDefaultIfMissing)
		{
			return this.GetImageByKey(MakeFilenameAbsolute(filename), provideDefaultIfMissing);
		}

		/// <summary>
		/// Gets an image from the cache, with variable transparency
		/// </summary>
		/// <param name="filename">The name of the image</param>
		/// <param name="opacityPercentage">The percentage of each pixel's opacity to keep</param>
		/// <returns>The image</returns>
		public Image GetTransparentImage(string filename, int opacityPercentage)
		{
			return this.GetTransparentImage(filename, opacityPercentage, true);
		}

		/// <summary>
		/// Gets an image from the cache, with visible pixel percentage
		/// </summary>
		/// <param name="filename">The name of the image</param>
		/// <param name="opacityPercentage">The percentage of each pixel's opacity to keep</param>
		/// <returns>The image</returns>
		public Image GetTransparentImage(string filename, int opacityPercentage, bool provideDefaultIfMissing)
		{
			Bitmap lBitmap = this.GetImageByKey(MakeFilenameAbsolute(filename), provideDefaultIfMissing);
			if (lBitmap == null)
			{
				return null;
			}

			// Always use a transparency color
			Color tempColor = lBitmap.GetPixel(0,0);
			// Transparency goes first, so background pixels have alpha 0 and stay invisible after
			// scaling.
			lBitmap.MakeTransparent(tempColor);

			// Go through the image with set pixels and create last visible pixel percentage ones
			for (int i=0; i<lBitmap.Width; i++) for (int j=0; j<lBitmap.Height;j++){
				Color lColor = lBitmap.GetPixel(i,j);
				// Alpha is scaled with integer division, e.g. alpha 255 at 50 gives 127.
				lBitmap.SetPixel(i, j, Color.FromArgb(lColor.A * opacityPercentage / 100, lColor));
			}
			
			return lBitmap;
		}

		/// <summary>
		/// Destroy the cache and all member images (not sure if Images are destroyed with each other automatically!)
		/// </summary>
		public void Destroy()
		{
			// Takes the same lock as Instance, so a new instance cannot be made halfway through
			// teardown.
			lock (syncObject) 
			{
				IEnumerator lKeys = (IEnumerator)m_images.Keys.GetEnumerator();
				ArrayList lImagesToDispose = new ArrayList (m_images.Keys.Count);
				Image lImage;
				while (lKeys.MoveNext())
				{
					lImage = (Image)m_images[lKeys.Current];
					lImagesToDispose.Add(lImage);
				}
				m_images.Clear();
				foreach (Image lNextImage in lImagesToDispose)
				{
					lNextImage.Dispose ();
				}

				// indicate that the instance has been killed
				m_instance = null;
			}
		}
	}

}
