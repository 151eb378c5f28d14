/*
 * Tests the layout file by writing it to a temporary file, loading it as XML and comparing the
 * column attributes that XPath queries select. The test design gives every attribute three levels,
 * labels built from indices and values 0, 10 and 20. The shared design has a partworth, a linear,
 * a piecewise and an excluded attribute, with interactions 0×1 and 0×3.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using BRASATEC.Data.Conjoint;
using Xunit;

namespace BRASATEC.Analysis.Tests
{
    public class OnlineSimulatorLayoutFileTests
    {
        /// <summary>
        /// A design whose attributes all have three levels
        /// </summary>
        class Design : IAttributeInfo
        {
            public AttributeCodingMethod[] Codings;
            /// <summary>
            /// This defaults to empty, so a test that sets only Codings gets InteractionCount 0.
            /// </summary>
            public int[][] Interactions = new int[0][];

            public int AttributeCount { get { return Codings.Length; } }
            public int InteractionCount { get { return Interactions.Length; } }
            public AttributeCodingMethod GetAttributeCodingMethod(int nAttr) { return Codings[nAttr]; }
            public string GetAttributeLabel(int nAttr) { return "Attribute " + nAttr; }
            public int GetAttributeLevelCount(int nAttr) { return 3; }
            public string GetAttributeLevelLabel(int nAttr, int nLevel) { return "Level " + nLevel; }
            public double GetAttributeLevelValue(int nAttr, int nLevel, bool bRescaled) { return nLevel * 10; }
            public void GetInteraction(int nInteraction, ref int nAttr1, ref int nAttr2)
            {
                nAttr1 = Interactions[nInteraction][0];
                nAttr2 = Interactions[nInteraction][1];
            }
        }

        static readonly Design design = new Design
        {
            Codings = new[] { AttributeCodingMethod.Partworth, AttributeCodingMethod.Linear, AttributeCodingMethod.Piecewise, AttributeCodingMethod.Excluded },
            Interactions = new[] { new[] { 0, 1 }, new[] { 0, 3 } }
        };

        /// <summary>
        /// The document is loaded before the finally block deletes the file, which is removed even
        /// when Create throws.
        /// </summary>
        static XmlDocument Create(string strFitColumnHeader, Design attinfo)
        {
            string strFile = Path.GetTempFileName();
            try
            {
                OnlineSimulatorLayoutFile.Create(strFile, "Tests", "Project", "RespID", strFitColumnHeader, new[] { "Age", "Income" }, attinfo, true);
                XmlDocument doc = new XmlDocument();
                doc.Load(strFile);
                return doc;
            }
            finally
            {
                File.Delete(strFile);
            }
        }

        /// <summary>
        /// The column numbers of the elements that an XPath selects, in document order
        /// </summary>
        static string Columns(XmlDocument doc, string strXPath)
        {
            // GetAttribute returns an empty string for an element without a column, so the joined
            // text can begin or end with a space.
            return string.Join(" ", doc.SelectNodes(strXPath).Cast<XmlElement>().Select(e => e.GetAttribute("column")));
        }

        [Fact]
        public void MapsEachColumnOfTheDesign()
        {
            // With a fit column the expected order is RespID 1, fit 2, Age 3, Income 4, partworth
            // levels 5 to 7, linear 8, piecewise 9, interaction terms 10 to 12 and none 13.
            XmlDocument doc = Create("RLH", design);

            Assert.Equal("1 3 4", Columns(doc, "/*/segmentationVariables/variable"));
            Assert.Equal("2", Columns(doc, "/*/utilities/fit"));
            Assert.Equal("5 6 7", Columns(doc, "/*/utilities/attribute[1]/level"));
            // Only the linear and piecewise attribute elements carry a column, so the first and
            // last entries are empty.
            Assert.Equal(" 8 9 ", Columns(doc, "/*/utilities/attribute"));
            // The excluded attribute must have no level with a column.
            Assert.Equal("", Columns(doc, "/*/utilities/attribute[4]/level[@column]"));
            Assert.Equal("10 11 12", Columns(doc, "/*/utilities/interaction/term"));
            // Only one interaction element is expected even though the design lists two.
            Assert.Single(doc.SelectNodes("/*/utilities/interaction").Cast<XmlNode>());
            Assert.Equal("13", Columns(doc, "/*/utilities/none"));
        }

        [Fact]
        public void AnEmptyFitHeaderWritesNoFitColumn()
        {
            // With no fit header every later column moves down by one, so RespID is 1, the levels
            // start at 4 and none is 12.
            XmlDocument doc = Create("", design);

            Assert.Null(doc.SelectSingleNode("/*/utilities/fit"));
            Assert.Equal("1 2 3", Columns(doc, "/*/segmentationVariables/variable"));
            Assert.Equal("4 5 6", Columns(doc, "/*/utilities/attribute[1]/level"));
            Assert.Equal("12", Columns(doc, "/*/utilities/none"));
        }

        [Fact]
        public void APricesegAttributeThrows()
        {
            // xUnit's Assert.Throws<Exception> passes only for exactly Exception, not a derived
            // type.
            Assert.Throws<Exception>(() => Create("RLH", new Design { Codings = new[] { AttributeCodingMethod.Priceseg } }));
        }
    }
}
