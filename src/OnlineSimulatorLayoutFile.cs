/*
 * Writes an XML layout file that tells a simulator what each column of a respondent CSV holds.
 * Create assigns columns with one running counter, in a fixed order: the respondent ID in column
 * 1, the optional fit column in column 2, then the demographics, attribute utilities, interaction
 * terms and, last, the None column. Columns come only from incrementing that counter, so the order
 * of the loops below must match the column order of the CSV this layout describes. Attribute and
 * level numbers in the XML are 1-based, while the attinfo indexes are 0-based.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace BRASATEC.Analysis
{
    /// <summary>
    /// Holds only the static Create method and keeps no instance state.
    /// </summary>
    public class OnlineSimulatorLayoutFile
    {
        /// <summary>
        /// Create a simulator layout file
        /// </summary>
        /// <param name="strFile">The file to create</param>
        /// <param name="strCreator">The creator of the simulator layout file.</param>
        /// <param name="strProject">The name of the project</param>
        /// <param name="strRespIDColumnHeader">The name of the respondent ID column</param>
        /// <param name="strFitColumnHeader">The name of the fit column. This can be null.</param>
        /// <param name="colDemographics">A list of demographic variables</param>
        /// <param name="attinfo">The attribute info of the project</param>
        /// <param name="bNoneOption">Is there a "None" option?</param>
        public static void Create(string strFile, string strCreator, string strProject, string strRespIDColumnHeader, string strFitColumnHeader, IEnumerable<string> colDemographics, BRASATEC.Data.Conjoint.IAttributeInfo attinfo, bool bNoneOption)
        {
            // The using block disposes the writer and so closes the file, even when an unsupported
            // coding throws partway through and leaves the document unfinished.
            using (XmlTextWriter writer = new XmlTextWriter(strFile, System.Text.Encoding.UTF8))
            {
                writer.Formatting = Formatting.Indented;
                writer.WriteStartDocument();
                writer.WriteStartElement("sawtoothSoftwareLayout");
                writer.WriteAttributeString("creator", strCreator);

                // A fit column counts as present only for a non-empty header. Both null and ""
                // mean there is no fit column, and then every later column moves down by one.
                bool bHasFit = (false == String.IsNullOrEmpty(strFitColumnHeader));
                writer.WriteStartElement("segmentationVariables");

                writer.WriteStartElement("variable");
                // The respondent ID is fixed at column 1, whatever columns follow it.
                writer.WriteAttributeString("column", "1");
                writer.WriteAttributeString("isRespondentId", "true");
                writer.WriteElementString("variableLabel", strRespIDColumnHeader);
                writer.WriteEndElement(); //<variable>

                if (null != colDemographics)
                {
                    string[] arrDems = colDemographics.ToArray();
                    for (int dem = 0; dem < arrDems.Length; ++dem)
                    {
                        writer.WriteStartElement("variable");
                        // Demographics come after the fit column. With a fit column the first
                        // demographic lands in column 3; without one it lands in column 2.
                        writer.WriteAttributeString("column", (dem + (bHasFit ? 3 : 2)).ToString());
                        writer.WriteAttributeString("variableType", "number");
                        writer.WriteElementString("variableLabel", arrDems[dem]);
                        writer.WriteEndElement(); //<variable>
                    }
                }

                writer.WriteEndElement(); //<segmentationVariables>

                writer.WriteStartElement("utilities");
                writer.WriteElementString("runName", strProject);

                if (bHasFit)
                {
                    writer.WriteStartElement("fit");
                    writer.WriteAttributeString("column", "2");
                    writer.WriteElementString("label", strFitColumnHeader);
                    writer.WriteEndElement(); //<fit>
                }

                // The counter starts again after the demographics. For example, a fit column and
                // two demographics take columns 3 and 4, so attributes start at 5.
                int nCurCSVIndex = bHasFit ? 3 : 2;
                if (colDemographics != null)
                {
                    // Count() enumerates colDemographics a second time. It must give the same
                    // number of items as the ToArray above, or the attribute columns will overlap
                    // or skip the demographic columns.
                    nCurCSVIndex += colDemographics.Count();
                }

                for (int attr = 0; attr < attinfo.AttributeCount; ++attr)
                {
                    writer.WriteStartElement("attribute");
                    writer.WriteAttributeString("number", (attr+1).ToString());
                    // The first pass writes the attribute element's own XML attributes. A Linear
                    // or Piecewise attribute takes a single utility column here and uses one
                    // counter value. Partworth columns are assigned per level in the second pass,
                    // and Excluded attributes take no column.
                    switch (attinfo.GetAttributeCodingMethod(attr))
                    {
                        case Data.Conjoint.AttributeCodingMethod.Partworth:
                            writer.WriteAttributeString("coding", "partworth"); break;
                        case Data.Conjoint.AttributeCodingMethod.Linear:
                        case Data.Conjoint.AttributeCodingMethod.Piecewise:
                            writer.WriteAttributeString("coding", "linear");
                            writer.WriteAttributeString("column", (nCurCSVIndex++).ToString());
                            break;
                        case Data.Conjoint.AttributeCodingMethod.Priceseg:
                        case Data.Conjoint.AttributeCodingMethod.MaxDiff:
                            throw new Exception("This attribute coding is unsupported at this time.");
                        case Data.Conjoint.AttributeCodingMethod.Excluded:
                            writer.WriteAttributeString("coding", "excluded");
                            break;
                        default:
                            throw new Exception("Unknown attribute coding");
                    }
                    // The label child can only be written after all XML attributes of the element,
                    // which is why the coding work is split into two switches around it.
                    writer.WriteElementString("label", attinfo.GetAttributeLabel(attr));

                    // The second pass writes the level children. Continuing the example, a 3-level
                    // Partworth attribute gets columns 5, 6 and 7, and a Linear attribute after it
                    // would get 8 from the first pass. Linear levels carry a value but no column,
                    // Excluded levels carry only a label, and Piecewise attributes get no level
                    // elements.
                    switch (attinfo.GetAttributeCodingMethod(attr))
                    {
                        case Data.Conjoint.AttributeCodingMethod.Partworth:
                            for (int level = 0; level < attinfo.GetAttributeLevelCount(attr); ++level)
                            {
                                writer.WriteStartElement("level");
                                writer.WriteAttributeString("number", (level + 1).ToString());
                                writer.WriteAttributeString("column", (nCurCSVIndex++).ToString());
                                writer.WriteElementString("label", attinfo.GetAttributeLevelLabel(attr, level));
                                writer.WriteEndElement(); //<level>
                            }
                            break;
                        case Data.Conjoint.AttributeCodingMethod.Linear:
                            for (int level = 0; level < attinfo.GetAttributeLevelCount(attr); ++level)
                            {
                                writer.WriteStartElement("level");
                                writer.WriteAttributeString("number", (level + 1).ToString());
                                writer.WriteElementString("label", attinfo.GetAttributeLevelLabel(attr, level));
                                writer.WriteElementString("value", attinfo.GetAttributeLevelValue(attr, level, false).ToString());
                                writer.WriteEndElement(); //<level>
                            }
                            break;
                        case Data.Conjoint.AttributeCodingMethod.Priceseg:
                        case Data.Conjoint.AttributeCodingMethod.MaxDiff:
                            throw new Exception("This attribute coding is unsupported at this time.");
                        case Data.Conjoint.AttributeCodingMethod.Excluded:
                            for (int level = 0; level < attinfo.GetAttributeLevelCount(attr); ++level)
                            {
                                writer.WriteStartElement("level");
                                writer.WriteAttributeString("number", (level + 1).ToString());
                                writer.WriteElementString("label", attinfo.GetAttributeLevelLabel(attr, level));
                                writer.WriteEndElement(); //<level>
                            }
                            break;
                        default:
                            throw new Exception("Unknown attribute coding");
                        case Data.Conjoint.AttributeCodingMethod.Piecewise:
                            break;
                    }

                    writer.WriteEndElement(); //<attribute>
                }

                // Interaction terms come after all attribute columns, with one column per pair of
                // levels. A Partworth or MaxDiff side adds its level count, and a Linear,
                // Piecewise or Priceseg side adds one. For example, a 3-level Partworth attribute
                // with a Linear attribute gives 3 terms, which take the next 3 columns.
                for (int inter = 0; inter < attinfo.InteractionCount; ++inter)
                {
                    int nAttr1 = 0;
                    int nAttr2 = 0;
                    attinfo.GetInteraction(inter, ref nAttr1, ref nAttr2);

                    int nAttr1LvlCount = 0;
                    switch (attinfo.GetAttributeCodingMethod(nAttr1))
                    {
                        case Data.Conjoint.AttributeCodingMethod.Excluded:
                            // Inside a switch, continue applies to the for loop. So an interaction
                            // that involves an Excluded attribute writes no element and uses no
                            // columns.
                            continue;
                        case Data.Conjoint.AttributeCodingMethod.Partworth:
                        case Data.Conjoint.AttributeCodingMethod.MaxDiff:
                            nAttr1LvlCount = attinfo.GetAttributeLevelCount(nAttr1);
                            break;
                        case Data.Conjoint.AttributeCodingMethod.Linear:
                        case Data.Conjoint.AttributeCodingMethod.Piecewise:
                        case Data.Conjoint.AttributeCodingMethod.Priceseg:
                            nAttr1LvlCount = 1;
                            break;
                    }

                    int nAttr2LvlCount = 0;
                    switch (attinfo.GetAttributeCodingMethod(nAttr2))
                    {
                        case Data.Conjoint.AttributeCodingMethod.Excluded:
                            continue;
                        case Data.Conjoint.AttributeCodingMethod.Partworth:
                        case Data.Conjoint.AttributeCodingMethod.MaxDiff:
                            nAttr2LvlCount = attinfo.GetAttributeLevelCount(nAttr2);
                            break;
                        case Data.Conjoint.AttributeCodingMethod.Linear:
                        case Data.Conjoint.AttributeCodingMethod.Piecewise:
                        case Data.Conjoint.AttributeCodingMethod.Priceseg:
                            nAttr2LvlCount = 1;
                            break;
                    }

                    writer.WriteStartElement("interaction");
                    // The attribute indexes are shifted to 1-based numbers so they match the
                    // number attribute on the attribute elements.
                    writer.WriteAttributeString("attribute1", (nAttr1+1).ToString());
                    writer.WriteAttributeString("attribute2", (nAttr2+1).ToString());
                    for (int lvl1 = 0; lvl1 < nAttr1LvlCount; ++lvl1)
                    {
                        for (int lvl2 = 0; lvl2 < nAttr2LvlCount; ++lvl2)
                        {
                            writer.WriteStartElement("term");
                            writer.WriteAttributeString("attribute1Level", (lvl1 + 1).ToString());
                            writer.WriteAttributeString("attribute2Level", (lvl2 + 1).ToString());
                            // Terms take columns with the first attribute's level as the outer
                            // loop, so the CSV must list the second attribute's levels fastest
                            // within each level of the first.
                            writer.WriteAttributeString("column", (nCurCSVIndex++).ToString());
                            writer.WriteEndElement(); //<term>
                        }
                    }
                    
                    writer.WriteEndElement(); //<interaction>
                }

                // The None column is always last. It takes the counter value that follows the
                // final interaction term.
                if (bNoneOption)
                {
                    writer.WriteStartElement("none");
                    writer.WriteAttributeString("column", (nCurCSVIndex++).ToString());
                    writer.WriteEndElement(); //<none>
                }
                writer.WriteEndElement(); //<utilities>

                writer.WriteEndElement(); //<sawtoothSoftwareLayout>
                writer.WriteEndDocument();
            }
        }
    }
}
