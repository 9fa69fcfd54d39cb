/*
 * Holds every job in static state and saves or loads the whole list with BinaryFormatter.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace ZenviNo
{
    /// <summary>
    /// 方案：全部流程，保存在工作目录的 Solution.dat
    /// </summary>
    public static class Solution
    {
        public static bool starfrom = false; //主界面运行流程中
        public static List<Cthread> Jobs = new List<Cthread>();

        public static void Save()
        {
            // A relative path, so the file lives in the current working directory, not beside the
            // executable like the error log.
            using (FileStream stream = File.Create("Solution.dat"))
            {
                new BinaryFormatter().Serialize(stream, Jobs);
            }
        }

        public static void Open()
        {
            using (FileStream stream = File.OpenRead("Solution.dat"))
            {
                Jobs = (List<Cthread>)new BinaryFormatter().Deserialize(stream);
            }
        }
    }
}
