using System;
using System.Collections;

namespace Peldevio.ApplicationBlocks.Factories
{
	/// <summary>
	/// Keeps one object per Type, made on the first request and returned on every later one.
	/// </summary>
	public class TReflectedSingletonCache
	{
		public TReflectedSingletonCache()
		{
		}

		#region Member variables
		// hold instances of DAO classes keyed on their Type
		private Hashtable m_SingletonCache = new Hashtable ();
		#endregion Member variables

		public object CreateInstance (Type instanceType)
		{
			// If we already have a DAO instance for this class type then just return that
			if (m_SingletonCache.Contains (instanceType))
			{
				return m_SingletonCache [instanceType];
			}

			// Don't have one already for this type so create it now and add it to the cache
			// Note: we need to use the CreateInstanceFrom overload because we are going to use a public constructor with a non-public instance variable - this would fail with the simpler CreateInstance call
			object lSingletonInstance = Activator.CreateInstanceFrom (instanceType.Assembly.Location, instanceType.FullName, false, System.Reflection.BindingFlags.Public|System.Reflection.BindingFlags.Instance, null, null, null, null, null).Unwrap ();
			// Add throws if two threads race on the same new type; this class has no lock.
			m_SingletonCache.Add (instanceType, lSingletonInstance);
			return lSingletonInstance;
		}
	}
}
