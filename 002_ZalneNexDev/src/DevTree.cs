/*
 * Collects the "ID" values of a TreeList node and all its descendants by recursive depth-first
 * walks. The walk puts each node before its children and visits the children in order. The results
 * come back as a comma-separated string, a list of ints, or a list of ID and field-value pairs.
 * GetIntField turns the boxed ID into an int.
 */
using System;
using System.Collections.Generic;
using System.Data;
using DevExpress.XtraTreeList.Nodes;
using ZalneNex.Utility;

namespace ZalneNex.Dev
{
    public class DevTree
    {
        /// <summary>
        /// 获取自身及所有子结点键值，用于删除关系用
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public static string GetChildIDs(TreeListNode node)
        {
            string strReturnValue = node.GetValue("ID").ToString();
            foreach (TreeListNode node_item in node.Nodes)
            {
                // Pre-order: a node 1 with children 2 (which has child 4) and 3 gives "1,2,4,3"; a
                // leaf gives just its own ID with no comma.
                strReturnValue += string.Format(",{0}", GetChildIDs(node_item));
            }
            return strReturnValue;
        }

        /// <summary>
        /// 获取自身及所有子结点键值，用于删除关系用
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public static List<int> GetChildID(TreeListNode node)
        {
            List<int> listReturnValue = new List<int>();
            listReturnValue.Add(GetIntField(node.GetValue("ID")));
            foreach (TreeListNode node_item in node.Nodes)
            {
                // Recursion depth equals tree depth, and the order matches GetChildIDs.
                listReturnValue.AddRange(GetChildID(node_item));
            }
            return listReturnValue;
        }

        /// <summary>
        /// 获取自身及所有子结点键值，用于删除关系用
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public static List<KeyValuePairEx<int, object>> GetChildIDValue(TreeListNode node, string strFieldName)
        {
            List<KeyValuePairEx<int, object>> listReturnValue = new List<KeyValuePairEx<int, object>>();
            // Pairs each node's converted ID with the raw, unconverted value of strFieldName from
            // that node.
            listReturnValue.Add(new KeyValuePairEx<int, object>(GetIntField(node.GetValue("ID")), node.GetValue(strFieldName)));
            foreach (TreeListNode node_item in node.Nodes) 
            {
                listReturnValue.AddRange(GetChildIDValue(node_item, strFieldName));
            }
            return listReturnValue;
        }

        public static int GetIntField(object oValue)
        {
            if (oValue is System.Int32)
            {
                return (int)oValue;
            }
            else if (oValue is System.Int64)
            {
                // The cast from long is unchecked by default, so a value beyond the int range
                // keeps only its low 32 bits.
                return (int)(long)oValue;
            }
            else
            {
                // Any other type, null included, gives 0, which cannot be told apart from a real
                // ID of 0.
                return 0;
            }
        }
    }
}
