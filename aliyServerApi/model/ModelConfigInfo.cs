/*
 * Holds the seven connection settings that Form1 edits and BufferCacheUtil stores, as plain
 * properties over private string fields.
 */
using System;

namespace aliyServerApi.model
{
    /// <summary>
    /// BufferCacheUtil writes each property by hand, so this attribute plays no part in the
    /// conf.dat format.
    /// </summary>
    [Serializable]
    class ModelConfigInfo
    {
        private string _accessKey;
        private string _accessSecret;
        private string _regionId;
        private string _uid;
        private string _domain;

        private string _productKey;
        private string _deviceName;
    
        /// <summary>
        /// Every field starts as an empty string. A fresh instance therefore fills the form with
        /// empty boxes and is written without null checks failing.
        /// </summary>
        public ModelConfigInfo()
        {
            _accessKey="";
            _accessSecret="";
            _regionId="";
            _uid="";
            _domain="";
            _productKey="";
            _deviceName="";
        }

        public string AccessKey
        {
            get { return _accessKey; }
            set { _accessKey=value; }
        }
        public string AccessSecret
        {
            get { return _accessSecret; }
            set { _accessSecret=value; }
        }
        public string RegionId
        {
            get { return _regionId; }
            set { _regionId=value; }
        }
        public string Uid
        {
            get { return _uid; }
            set { _uid=value; }
        }
        public string Domain
        {
            get { return _domain; }
            set { _domain=value; }
        }
        public string ProductKey
        {
            get { return _productKey; }
            set { _productKey=value; }
        }
        public string DeviceName
        {
            get { return _deviceName; }
            set { _deviceName=value; }
        }
    }
}
