/*
 * Provides a string extension method. It throws an ArgumentException that carries the given
 * argument name when the string is null or empty, so a caller can check a required input in one
 * call.
 */
using System;

namespace iotxashttp2netsdk.iot.helper
{
    /// <summary>
    /// 参数帮助类
    /// </summary>
    public static class ArgumentHelper
    {
        /// <summary>
        /// 判断是否为空或者为NULL
        /// </summary>
        /// <param name="value"></param>
        /// <param name="argumentName"></param>
        public static void RequireNotNullOrEmpty(this string value, string argumentName)
        {
            if (string.IsNullOrEmpty(value))
            {
                throw new ArgumentException("The value can't be null or empty", argumentName);
            }
        }
    }
}
