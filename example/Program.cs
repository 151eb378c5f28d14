/*
 * Runs three demonstrations. First it writes a layout file for a two-attribute design to a
 * temporary file, prints it and deletes it. Next it prints the piecewise codes of 30 over the
 * level values 10, 20 and 40. Last it writes two respondent records through a list's writer and
 * reads them back by index. Design supplies the attribute data, and Respondent is a fixed 12-byte
 * record.
 */
using System;
using System.IO;
using System.IO.MemoryMappedFiles;
using BRASATEC.Analysis;
using BRASATEC.Application;
using BRASATEC.Data.Conjoint;

namespace Example
{
    /// <summary>
    /// A design of two attributes: a 3-level partworth brand and a linear price
    /// </summary>
    class Design : IAttributeInfo
    {
        string[][] levels = { new[] { "A", "B", "C" }, new[] { "10", "20", "40" } };

        public int AttributeCount { get { return 2; } }
        public int InteractionCount { get { return 0; } }
        public AttributeCodingMethod GetAttributeCodingMethod(int nAttr) { return nAttr == 0 ? AttributeCodingMethod.Partworth : AttributeCodingMethod.Linear; }
        public string GetAttributeLabel(int nAttr) { return nAttr == 0 ? "Brand" : "Price"; }
        public int GetAttributeLevelCount(int nAttr) { return levels[nAttr].Length; }
        public string GetAttributeLevelLabel(int nAttr, int nLevel) { return levels[nAttr][nLevel]; }
        /// <summary>
        /// The value is parsed from the level label, so the price levels give 10, 20 and 40; the
        /// rescaled flag changes nothing here.
        /// </summary>
        public double GetAttributeLevelValue(int nAttr, int nLevel, bool bRescaled) { return double.Parse(levels[nAttr][nLevel]); }
        public void GetInteraction(int nInteraction, ref int nAttr1, ref int nAttr2) { }
    }

    /// <summary>
    /// A respondent's ID and one utility: 12 bytes
    /// </summary>
    class Respondent : IMemoryMappedFileSerialization, IBinaryFileSerialization
    {
        public int ID;
        public double Utility;

        /// <summary>
        /// 12 bytes are the 4 of the Int32 ID plus the 8 of the double, the same bytes Serialize
        /// writes.
        /// </summary>
        public Int32 SerializedSize { get { return 12; } }
        public void Serialize(BinaryWriter writer) { writer.Write(ID); writer.Write(Utility); }
        /// <summary>
        /// The utility is read at offset 4 because the ID fills bytes 0 to 3.
        /// </summary>
        public void Deserialize(MemoryMappedViewAccessor accessor) { ID = accessor.ReadInt32(0); Utility = accessor.ReadDouble(4); }
    }

    class Program
    {
        static void Main()
        {
            string strFile = Path.GetTempFileName();
            // "RLH" is the fit column header and "Age" the one segmentation variable.
            OnlineSimulatorLayoutFile.Create(strFile, "Example", "Study", "RespID", "RLH", new[] { "Age" }, new Design(), true);
            Console.WriteLine(File.ReadAllText(strFile));
            File.Delete(strFile);

            // The tests expect about -0.6667 and 1.3333 for this call.
            Console.WriteLine("Piecewise codes of 30 over {10, 20, 40}: " + string.Join(", ", PiecewiseCoding.Code(new double[] { 10, 20, 40 }, 30)));

            using (RespondentList<Respondent> list = new RespondentList<Respondent>())
            {
                // The inner using closes the writer before the loop reads, as in the tests, which
                // read records only after a writer is closed.
                using (RespondentList<Respondent>.RespondentListWriter writer = list.GetWriter())
                    writer.AddRange(new Respondent { ID = 1, Utility = 0.5 }, new Respondent { ID = 2, Utility = -1.25 });
                for (int i = 0; i < list.Count; ++i)
                    Console.WriteLine("Respondent " + list[i].ID + ": " + list[i].Utility);
            }
        }
    }
}
