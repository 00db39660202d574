/*
 * Reports collection errors through Trace.TraceError to whatever trace listeners the host has
 * configured.
 */
using System.Diagnostics;

namespace HouseClient.WebInfoExtracter
{
    /// <summary>
    /// 采集日志：写到宿主程序的Trace监听器
    /// </summary>
    public static class RemindLogManager
    {
        public static void Error(string message)
        {
            Trace.TraceError(message);
        }
    }
}
