/*
 * Pairs a key with a display value and an optional tag, all readable and writable, so an object
 * can be shown by its value while carrying its key. ToString and ToString(IFormatProvider) return
 * the value's text, which is what any caller relying on ToString or Convert.ToString displays.
 * Every other IConvertible member throws Exception, so for example Convert.ToInt32(pair) fails.
 */
using System;

namespace ZalneNex.Utility
{
    /// <summary>
    /// 用于替代原有的KeyValuePair&lt;TKey, TValue&gt;
    /// 这个key/value组合，实现IConvertible接口，以便替代实现tostring功能
    /// </summary>
    /// <typeparam name="TKey"></typeparam>
    /// <typeparam name="TValue"></typeparam>
    public class KeyValuePairEx<TKey, TValue>:IConvertible
    {
        /// <summary>
        /// The key never appears in ToString; only the value is displayed.
        /// </summary>
        protected TKey m_key;
        protected TValue m_value;
        /// <summary>
        /// Extra caller data; it stays null unless the three-argument constructor or the Tag setter
        /// supplies it.
        /// </summary>
        protected object m_Tag;

        public KeyValuePairEx(TKey key, TValue value)
        {
            m_key = key;
            m_value = value;
        }

        public KeyValuePairEx(TKey key, TValue value, object tag)
            {
                m_key = key;
                m_value = value;
                m_Tag=tag;
            }
        
        /// <summary>
        /// The setters let a caller change the key or value after construction; nothing raises a
        /// change notification, so a control already showing ToString is not told.
        /// </summary>
        public TKey Key
        {
            get
            {
                return m_key;
            }
            set
            {
                m_key = value;
            }
        }

        public TValue Value
        {
            get
            {
                return m_value;
            }
            set
            {
                m_value = value;
            }
        }
        public object Tag
        {
            get
            {
                return m_Tag;
            }
            set
            {
                m_Tag = value;
            }
        }

        #region IConvertible 成员

        /// <summary>
        /// A null value makes this throw NullReferenceException, e.g. new
        /// KeyValuePairEx&lt;int,string&gt;(1, null).ToString().
        /// </summary>
        public override string ToString()
        {
            return m_value.ToString();
        }
      
        #endregion

        #region IConvertible 成员

        /// <summary>
        /// GetTypeCode also throws, so code that asks an IConvertible for its TypeCode before
        /// converting gets an Exception.
        /// </summary>
        public TypeCode GetTypeCode()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public bool ToBoolean(IFormatProvider provider)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public byte ToByte(IFormatProvider provider)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public char ToChar(IFormatProvider provider)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public DateTime ToDateTime(IFormatProvider provider)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public decimal ToDecimal(IFormatProvider provider)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public double ToDouble(IFormatProvider provider)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public Int16 ToInt16(IFormatProvider provider)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public Int32 ToInt32(IFormatProvider provider)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public Int64 ToInt64(IFormatProvider provider)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public sbyte ToSByte(IFormatProvider provider)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public float ToSingle(IFormatProvider provider)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Convert.ToString(pair, provider) reaches this overload; the provider is ignored and the
        /// value's plain ToString is returned.
        /// </summary>
        public string ToString(IFormatProvider provider)
        {
            return m_value.ToString();
        }

        public object ToType(Type conversionType, IFormatProvider provider)
        {
            // Convert.ChangeType to a type with no typed member here, such as a custom class,
            // lands in ToType and throws.
            throw new Exception("The method or operation is not implemented.");
        }

        public UInt16 ToUInt16(IFormatProvider provider)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public UInt32 ToUInt32(IFormatProvider provider)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public UInt64 ToUInt64(IFormatProvider provider)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        #endregion
    }

}
