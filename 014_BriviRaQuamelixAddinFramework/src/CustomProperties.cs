/*
 * Keeps keyed values of seven types (string, int, long, DateTime, Guid, double, byte array), each
 * type in its own sorted dictionary, so one key can hold a string and an int at the same time.
 * Each dictionary is created only on first use through PropertyDictionaryFactory, which applies
 * the comparer given at construction. Setters go through the lazy public properties, so the first
 * write of a type creates its dictionary. Getters read the backing fields directly, so a read
 * never creates one. A read returns the type's default value when either the dictionary or the key
 * is missing.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace BriviRa.Quamelix.AddinFramework
{
	[Serializable]
	public class CustomProperties<TKey> : ICustomProperties<TKey>
	{
		#region Propertyフィールド
		SortedDictionary<TKey, string> m_StringProperties;
		SortedDictionary<TKey, int> m_IntegerProperties;
		SortedDictionary<TKey, DateTime> m_DateTimeProperties;
		SortedDictionary<TKey, Guid> m_GuidProperties;
		SortedDictionary<TKey, Double> m_DoubleProperties;
		SortedDictionary<TKey, byte[]> m_DataProperties;
		SortedDictionary<TKey, long> m_LongProperties;
		/// <summary>
		/// Shared by every dictionary this instance creates, so all seven types sort their keys the
		/// same way; null means the key type's default ordering.
		/// </summary>
		IComparer<TKey> m_DicComparer;
		#endregion

		public CustomProperties(IComparer<TKey> comparer)
		{
			m_DicComparer = comparer;
		}

		/// <summary>
		/// Leaves the comparer null, so each dictionary created later uses the default ordering of
		/// TKey.
		/// </summary>
		public CustomProperties()
		{
		}

		#region プロパティ
		//ディクショナリの取得プロパティ
		public SortedDictionary<TKey, string> StringProperties
		{
			get
			{
				// The comparer in effect when this runs fixes the order for this dictionary's
				// lifetime; the same lazy pattern repeats for every type below.
				if (m_StringProperties == null)
					m_StringProperties =
						PropertyDictionaryFactory<TKey, string>.CreateDictionary(m_DicComparer);
				return m_StringProperties;
			}
		}
		public SortedDictionary<TKey, int> IntegerProperties
		{
			get
			{
				if (m_IntegerProperties == null)
					m_IntegerProperties =
						PropertyDictionaryFactory<TKey, int>.CreateDictionary(m_DicComparer);
				return m_IntegerProperties;
			}
		}

		public SortedDictionary<TKey, long> LongProperties
		{
			get
			{
				if(m_LongProperties == null)
					m_LongProperties =
						PropertyDictionaryFactory<TKey, long>.CreateDictionary(m_DicComparer);
				return m_LongProperties;
			}
		}

		public SortedDictionary<TKey, DateTime> DateTimeProperties
		{
			get
			{
				if (m_DateTimeProperties == null)
					m_DateTimeProperties =
						PropertyDictionaryFactory<TKey, DateTime>.CreateDictionary(m_DicComparer);
				return m_DateTimeProperties;
			}
		}
		public SortedDictionary<TKey, Guid> GuidProperties
		{
			get
			{
				if (m_GuidProperties == null)
					m_GuidProperties =
						PropertyDictionaryFactory<TKey, Guid>.CreateDictionary(m_DicComparer);
				return m_GuidProperties;
			}
		}
		public SortedDictionary<TKey, Double> DoubleProperties
		{
			get
			{
				if (m_DoubleProperties == null)
					m_DoubleProperties =
						PropertyDictionaryFactory<TKey, Double>.CreateDictionary(m_DicComparer);
				return m_DoubleProperties;
			}
		}
		public SortedDictionary<TKey, byte[]> DataProperties
		{
			get
			{
				if (m_DataProperties == null)
					m_DataProperties =
						PropertyDictionaryFactory<TKey, byte[]>.CreateDictionary(m_DicComparer);
				return m_DataProperties;
			}
		}
		#endregion
		#region プロパティ読み書きメソッド
		#region String用
		public string GetStringProperty(TKey propKey)
		{
			// Checking the field instead of StringProperties means a lookup on an instance that
			// has never stored a string returns null without allocating an empty dictionary.
			string result=null;
			if (m_StringProperties != null)
			{
				bool Ret = m_StringProperties.TryGetValue(propKey, out result);
			}
			return result;
		}

		public void SetStringProperty(TKey propKey, string value)
		{
			// The indexer adds a new key or overwrites an existing one; a null key makes
			// SortedDictionary throw ArgumentNullException.
			StringProperties[propKey]=value;
		}
		#endregion
		#region Integer用
		//Integer
		public int GetIntegerProperty(TKey propKey)
		{
			// A missing key and a stored 0 both return 0, so callers cannot tell them apart from
			// this value alone.
			int ret = 0;
			if (m_IntegerProperties != null)
				m_IntegerProperties.TryGetValue(propKey, out ret);
			return ret;
		}
		//Integer
		public void SetIntegerProperty(TKey propKey, int value)
		{
			IntegerProperties[propKey]=value;
		}
		#endregion
		#region Long用
		//Long
		public Int64 GetLongProperty(TKey propKey)
		{
			Int64 result = 0;
			if (m_LongProperties != null)
			{
				bool Ret = m_LongProperties.TryGetValue(propKey, out result);
			}
			return result;
		}
		//Long
		public void SetLongProperty(TKey propKey, Int64 value)
		{
			LongProperties[propKey]=value;
		}
		#endregion
		#region DateTime用
		//DateTime
		public DateTime GetDateTimeProperty(TKey propKey)
		{
			// A new DateTime() is DateTime.MinValue, which is what a missing key returns.
			DateTime ret = new DateTime();
			if (m_DateTimeProperties != null)
				m_DateTimeProperties.TryGetValue(propKey, out ret);
			return ret;
		}
		//DateTime
		public void SetDateTimeProperty(TKey propKey, DateTime value)
		{
			DateTimeProperties[propKey] = value;
		}
		#endregion
		#region Guid用
		//Guid
		public Guid GetGuidProperty(TKey propKey)
		{
			// new Guid() is Guid.Empty, returned when the key is absent.
			Guid ret = new Guid();
			if (m_GuidProperties != null)
				m_GuidProperties.TryGetValue(propKey, out ret);
			return ret;
		}
		//Guid
		public void SetGuidProperty(TKey propKey, Guid value)
		{
			GuidProperties[propKey]=value;
		}
		#endregion
		#region Double用
		//Double
		public Double GetDoubleProperty(TKey propKey)
		{
			Double result = 0;
			if (m_DoubleProperties != null)
			{
				bool Ret = m_DoubleProperties.TryGetValue(propKey, out result);
			}
			return result;
		}
		//Double
		public void SetDoubleProperty(TKey propKey, Double value)
		{
			DoubleProperties[propKey] = value;
		}
		#endregion
		#region Datarray用
		//Data
		public Byte[] GetDataProperty(TKey propKey)
		{
			// The stored array itself is returned, so a caller that changes its bytes changes the
			// stored property too.
			Byte[] result = null;
			if (m_DataProperties != null)
				m_DataProperties.TryGetValue(propKey, out result);
			return result;
		}
		//Data
		public void SetDataProperty(TKey propKey, Byte[] value)
		{
			DataProperties[propKey] = value;
		}
		#endregion
		#endregion

	}
	/// <summary>
	/// プロパティ用Dictionaryを作成する
	/// </summary>
	/// <typeparam name="TKey">プロパティ名の型</typeparam>
	/// <typeparam name="TVlaue">プロパティの型</typeparam>
	static class PropertyDictionaryFactory<TKey, TVlaue>
	{
		/// <summary>
		/// 並び順指定に応じたプロパティ用ディクショナリを作成
		/// </summary>
		/// <param name="dicComparer"></param>
		/// <returns></returns>
		internal static SortedDictionary<TKey, TVlaue> CreateDictionary(IComparer<TKey>dicComparer )
		{
			// A null comparer falls back to Comparer<TKey>.Default, so TKey must then be
			// comparable or insertion throws.
			if (dicComparer == null)
				return new SortedDictionary<TKey, TVlaue>();
			else
				return new SortedDictionary<TKey, TVlaue>(dicComparer);
		}
	}
}
