using System;
using Newtonsoft.Json.Linq;

namespace App.Encoding
{
    // 注册请求的校验和：字符串 UTF-8 字节之和；设备对象取其紧凑 JSON 文本
    class Base64Codec
    {
        public static int ComputeChecksum(String a)
        {
            int sum = 0;
            // Each byte counts 0 to 255, so "AB" sums to 65 + 66 = 131 regardless of order.
            foreach (byte b in System.Text.Encoding.UTF8.GetBytes(a))
                sum += b;
            return sum;
        }

        public static int ComputeChecksum(JObject a)
        {
            return ComputeChecksum(a.ToString(Newtonsoft.Json.Formatting.None));
        }
    }
}
