/*
 * Dictionary whose keys are stored as strings whatever TKey is, and which can be written to and
 * read from XML through IXmlSerializable. The TKey-typed indexer, ContainsKey and Add convert a
 * non-string key with ToString before reaching the base dictionary, so an int key 5 and a string
 * key "5" address the same entry. WriteXml and ReadXml use the same Item/Key/Value layout, so the
 * output of one can be read by the other.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Dalravik.DB.Entity;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Xml;

namespace Dalravik.Framework
{
    /// <summary>
    /// 可序列化的DIC
    /// </summary>
    /// <typeparam name="TKey"></typeparam>
    /// <typeparam name="TValue"></typeparam>
    public class SerializationDictionary<TKey, TValue> : Dictionary<string, TValue>, IXmlSerializable
    {
        public SerializationDictionary()
        {
        }

        #region 主要方法取值
        public new TValue this[TKey key]
        {
            get
            {
                // A string key is used as it is; any other key uses its ToString, so a null key
                // fails at key.ToString() rather than in the base dictionary.
                string _key = key as string;
                if (_key != null)
                    return base[_key];
                return base[key.ToString()];
            }
            set
            {
                string _key = key as string;
                if (_key != null)
                {
                    base[_key] = value;
                    return;
                }
                base[key.ToString()] = value;
            }
        }

        #endregion

        #region 保存取值操作的方法重载

        public bool ContainsKey(TKey key)
        {
            string _key = key as string;
            if (_key != null)
                return base.ContainsKey(_key);
            return base.ContainsKey(key.ToString());
        }

        public void Add(TKey key, TValue value)
        {
            string _key = key as string;
            if (_key != null)
            {
                base.Add(_key, value);
                return;
            }
            base.Add(key.ToString(), value);
        }

        #endregion

        /// <summary>
        /// 拷贝一个同类型但key不同的Dictionary
        /// </summary>
        /// <typeparam name="TVKey"></typeparam>
        /// <param name="inner"></param>
        public void CopyValueKeyDictionary<TVKey>(IDictionary<TVKey, TValue> inner)
        {
            foreach (KeyValuePair<TVKey, TValue> kv in inner)
            {
                // Each key is converted to string with Convert.ChangeType; a key that converts to
                // a string already present throws, because base.Add does not overwrite.
                base.Add((string)Convert.ChangeType(kv.Key, typeof(string)), kv.Value);
            }
        }

        #region IXmlSerializable Members

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            XmlSerializer keySerializer = new XmlSerializer(typeof(String));
            XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));

            // A self-closing element has no content or end tag, so after stepping past it there is
            // nothing left to read.
            bool wasEmpty = reader.IsEmptyElement;
            reader.Read();

            if (wasEmpty)
                return;

            // Each pass consumes one Item element holding a Key and a Value, and MoveToContent
            // skips whitespace so the loop condition sees the wrapper's end tag.
            while (reader.NodeType != System.Xml.XmlNodeType.EndElement)
            {
                reader.ReadStartElement("Item");
                reader.ReadStartElement("Key");
                string key = (string)keySerializer.Deserialize(reader);
                reader.ReadEndElement();
                reader.ReadStartElement("Value");
                TValue value = (TValue)valueSerializer.Deserialize(reader);
                reader.ReadEndElement();
                Add(key, value);
                reader.ReadEndElement();
                reader.MoveToContent();
            }
            reader.ReadEndElement();
        }

        public void WriteXml(XmlWriter writer)
        {
            XmlSerializer keySerializer = new XmlSerializer(typeof(String));
            XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));

            // Only the Item elements are written; the wrapper element's start and end tags are
            // left to the caller, which matches ReadXml consuming them.
            foreach (String key in this.Keys)
            {
                writer.WriteStartElement("Item");
                //写Key节点
                writer.WriteStartElement("Key");
                keySerializer.Serialize(writer, key);
                writer.WriteEndElement();
                //写Value节点
                writer.WriteStartElement("Value");
                TValue value = this[key];
                valueSerializer.Serialize(writer, value);
                writer.WriteEndElement();

                writer.WriteEndElement();
            }
        }

        #endregion
    }

}
