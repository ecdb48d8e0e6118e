/*
 * Turns an XML string into a OneMethodInfoXO and then walks the resulting object through three
 * browser passes before returning it. The passes run in a fixed order: the value pass receives no
 * context, the OMI pass receives the deserialized object itself as context, and the parents pass
 * starts from two new empty ParentAndMainParentHolder objects. Each pass works on the same
 * instance in place, so callers get back the object the serializer built.
 */
#region Using directives

using System.Text;
using System.IO;
using ZalviRo.dordelix.Misc;
using ZalviRo.Web.Services.Client.Browsers;
using System.Runtime.InteropServices;

#endregion

namespace ZalviRo.Web.Services.Client
{
	[ComVisible(true)]
	[GuidAttribute("0518A533-8BC1-4e70-ADC7-4E25C15ED6BA")]
	public class OneMethodInfoFactory
	{
		public OneMethodInfoXO CreateFromXML(string xml)
		{
			Stream stream;
			OneMethodInfoXO oneMethodInfoXO;

			// The XML is encoded as UTF-8 and read back through a StreamReader, which assumes
			// UTF-8 unless a byte order mark says otherwise.
			stream = new MemoryStream(Encoding.UTF8.GetBytes(xml));
			// XmlSerializer can only build OneMethodInfoXO because that type has a public
			// parameterless constructor.
			System.Xml.Serialization.XmlSerializer xmlSerializer = new System.Xml.Serialization.XmlSerializer(typeof(OneMethodInfoXO));

			{
				TextReader stringReader = new StreamReader(stream);
				oneMethodInfoXO = (OneMethodInfoXO)xmlSerializer.Deserialize(stringReader);
				// Closing the StreamReader also closes the MemoryStream underneath it.
				stringReader.Close();
			}

			{
				OMIPropertiesAndParametersBrowserUpdateNodeValue b = new OMIPropertiesAndParametersBrowserUpdateNodeValue();
				b.BrowseNodes(oneMethodInfoXO, null);
			}


			{
				OMIXOPropertiesAndParametersBrowserUpdateNodeOMI b = new OMIXOPropertiesAndParametersBrowserUpdateNodeOMI();
				b.BrowseNodes(oneMethodInfoXO, oneMethodInfoXO);
			}


			{
				OMIPropertiesAndParametersBrowserUpdateNodesParents b = new OMIPropertiesAndParametersBrowserUpdateNodesParents();
				OMIPropertiesAndParametersBrowserUpdateNodesParents.ParentAndMainParentHolder parentAndMainParentsHolder = new OMIPropertiesAndParametersBrowserUpdateNodesParents.ParentAndMainParentHolder();
				OMIPropertiesAndParametersBrowserUpdateNodesParents.ParentAndMainParentHolder parentAndMainParentsHolder2 = new OMIPropertiesAndParametersBrowserUpdateNodesParents.ParentAndMainParentHolder();
				b.BrowseNodes(oneMethodInfoXO, parentAndMainParentsHolder, parentAndMainParentsHolder2);
            }

            return oneMethodInfoXO;
		}
	}
}
