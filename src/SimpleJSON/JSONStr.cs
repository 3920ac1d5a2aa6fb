/*
 * Holds string key/value pairs in a dictionary and renders them either as a flat JSON object or as
 * a key=value query string, caching each rendering until Add marks both caches stale.
 */
using System.Collections;
using System.Collections.Generic;

namespace SimpleJSON
{
    public class JSONStr
    {
        // 字符串形式的数据
        private string _str = "";
        // URL参数格式的数据
        private string _strUrl = "";
        // 数据字典
        private Dictionary<string,string> _dic = new Dictionary<string, string>();
        // 缓存标志位
        private bool _hasSerialied, _hasSerialiedUrl;

        public string this[string keyname]
        {
            get
            { 
                // A missing key throws KeyNotFoundException rather than returning null.
                return this._dic[keyname];
            }
        }

        public IEnumerator GetEnumerator()
        {
            foreach (KeyValuePair<string,string> kv in this._dic)
            {
                yield return kv;
            }
        }

        // 数据总数
        public int Count
        {
            get { return this._dic.Count; }
        }

        // 增加一组数据
        public void Add(string k, string v)
        {
            // Any change clears both cache flags so the next ToString or ToUrlPar rebuilds its
            // text.
            this._hasSerialied = false;
            this._hasSerialiedUrl = false;

            // Adding an existing key replaces it, so the last value wins.
            if (this._dic.ContainsKey(k))
                this._dic.Remove(k);

            this._dic.Add(k, v);
        }

        // ToString
        public override string ToString()
        {
            if (this._hasSerialied && this._str != "")
                return this._str;

            this._str = "{";

            foreach (KeyValuePair<string,string> kv in this._dic)
            {
                // Keys and values are written as-is between quotes; with pairs a=1 and b=2 the
                // result is {"a":"1","b":"2"}.
                this._str += "\"" + kv.Key + "\":\"" + kv.Value + "\",";
            }

            // Drops the trailing comma; an empty dictionary leaves just "{" here, giving "{}".
            if (this._str.Length > 1)
                this._str = this._str.Remove(this._str.Length - 1);
            this._str += "}";

            this._hasSerialied = true;

            return this._str;
        }

        // URL参数格式的数据
        public string ToUrlPar()
        {
            if (this._hasSerialiedUrl && this._strUrl != "")
                return this._strUrl;

            this._strUrl = "";

            foreach (KeyValuePair<string,string> kv in this._dic)
            {
                this._strUrl += kv.Key + "=" + kv.Value + "&";
            }

            // Drops the trailing ampersand, giving a=1&b=2; with no pairs the result stays empty,
            // so the cache test above never matches and it is rebuilt on each call.
            if (this._strUrl.Length > 1)
                this._strUrl = this._strUrl.Remove(this._strUrl.Length - 1);

            this._hasSerialiedUrl = true;

            return this._strUrl;
        }
    }
}
