using System;
using System.Collections;
using System.Reflection;

namespace Peldevio.ApplicationBlocks.InformationExchange
{
	/// <summary>
	/// A provider of named information items; its items are the public properties that carry a
	/// PeldevioInfoItemAttribute.
	/// </summary>
	public interface IPeldevioInfoProvider
	{
		/// <summary>Returns the item's value, or a copy of it.</summary>
		object GetInfoItem(string itemName);

		/// <summary>Returns the live item.</summary>
		object GetInfoReference(string itemName);
	}

	/// <summary>
	/// Marks a property of an IPeldevioInfoProvider as an information item.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class PeldevioInfoItemAttribute : Attribute
	{
		private string m_itemName;

		public PeldevioInfoItemAttribute(string itemName, bool byReference)
		{
			m_itemName = itemName;
		}

		public string ItemName
		{
			get { return m_itemName; }
		}
	}

	/// <summary>
	/// The process-wide exchange point: maps each item name to the provider that registered it.
	/// </summary>
	public sealed class TPeldevioInfoRegistry
	{
		private static volatile TPeldevioInfoRegistry m_Instance = null;
		private static object syncObject = new object();
		private Hashtable m_providers = new Hashtable();

		private TPeldevioInfoRegistry()
		{
		}

		public static TPeldevioInfoRegistry Instance
		{
			get
			{
				if (m_Instance == null)
				{
					lock (syncObject)
					{
						if (m_Instance == null)
							m_Instance = new TPeldevioInfoRegistry();
					}
				}
				return m_Instance;
			}
		}

		/// <summary>
		/// Registers every information item the provider declares; a later provider of the same
		/// name replaces an earlier one.
		/// </summary>
		public void RegisterItems(IPeldevioInfoProvider provider)
		{
			lock (m_providers.SyncRoot)
			{
				foreach (string itemName in GetItemNames(provider))
					m_providers[itemName] = provider;
			}
		}

		/// <summary>
		/// Removes the items that this provider registered.
		/// </summary>
		public void UnregisterItems(IPeldevioInfoProvider provider)
		{
			lock (m_providers.SyncRoot)
			{
				foreach (string itemName in GetItemNames(provider))
				{
					if (m_providers[itemName] == provider)
						m_providers.Remove(itemName);
				}
			}
		}

		/// <summary>
		/// Returns the item's value from its provider; throws when nothing provides the name.
		/// </summary>
		public object GetItem(string itemName)
		{
			return GetProvider(itemName).GetInfoItem(itemName);
		}

		/// <summary>
		/// Returns the live item from its provider; throws when nothing provides the name.
		/// </summary>
		public object GetReference(string itemName)
		{
			return GetProvider(itemName).GetInfoReference(itemName);
		}

		private IPeldevioInfoProvider GetProvider(string itemName)
		{
			IPeldevioInfoProvider provider = (IPeldevioInfoProvider)m_providers[itemName];
			if (provider == null)
				throw new ArgumentException("No information item is registered as " + itemName, "itemName");
			return provider;
		}

		private static ArrayList GetItemNames(IPeldevioInfoProvider provider)
		{
			ArrayList names = new ArrayList();
			foreach (PropertyInfo propertyInfo in provider.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				foreach (PeldevioInfoItemAttribute attribute in propertyInfo.GetCustomAttributes(typeof(PeldevioInfoItemAttribute), false))
					names.Add(attribute.ItemName);
			}
			return names;
		}
	}
}
