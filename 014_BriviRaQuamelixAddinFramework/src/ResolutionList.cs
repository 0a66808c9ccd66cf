/*
 * A list of Resolution items that loads from XML, writes XML fragments and a JSON array, compares
 * position by position and sorts by size. FromXml appends parsed items, while ToXml and ToJson
 * each write only some of each item's properties. Equality uses Resolution.Equals at each
 * position.
 */
#region

using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using QuameLix.CommonUtils;
using QuameLix.ControlLibrary.Extensions;

#endregion

namespace BriviRa.Quamelix.AddinFramework
{
	public class ResolutionList : List<Resolution>, ICloneable
	{
		#region Xml/Conversions

		#region Xml/Json

		/// <summary>
		/// Appends, without clearing, one Resolution per Resolutions/resolution node, with missing
		/// values defaulting to 0 or empty. Any load or parse error is swallowed: items read before
		/// the failing node stay, and the rest are dropped.
		/// </summary>
		public void FromXml(string xml)
		{
			var doc = new XmlDocument();
			// With no resolver set, the document does not load external entities or DTD files.
			doc.XmlResolver = null;
			try
			{
				doc.LoadXml(xml);
				XmlNodeList nodeList = doc.SelectNodes("Resolutions/resolution");
				if (nodeList == null) return;
				foreach (XmlNode node in nodeList)
				{
					// selected and available become true only for the value 1. maxFPS uses the
					// invariant culture, so '29.97' parses the same in every locale.
					var res = new Resolution
					{
						Height = int.Parse(Utils.GetXmlValueDef(node, "height", "0")),
						Width = int.Parse(Utils.GetXmlValueDef(node, "width", "0")),
						Selected = (int.Parse(Utils.GetXmlValueDef(node, "selected", "0")) == 1),
						Available = (int.Parse(Utils.GetXmlValueDef(node, "available", "0")) == 1),
						Desc = Utils.GetXmlValueDef(node, "desc", ""),
						AspectRatio = Utils.GetXmlValueDef(node, "aspectRatio", ""),

						MaxFPS = decimal.Parse(Utils.GetXmlValueDef(node, "maxFPS", "0"), System.Globalization.NumberFormatInfo.InvariantInfo),
						MinDataRate = int.Parse(Utils.GetXmlValueDef(node, "minDataRate", "0")),
						SuggestedDataRate = int.Parse(Utils.GetXmlValueDef(node, "suggestedDataRate", "0")),
						MaxDataRate = int.Parse(Utils.GetXmlValueDef(node, "maxDataRate", "0")),
						MinQuality = int.Parse(Utils.GetXmlValueDef(node, "minQuality", "0")),
						MaxQuality = int.Parse(Utils.GetXmlValueDef(node, "maxQuality", "0")),

						};
					Add(res);
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Writes one standalone resolution element per item, joined with no enclosing root. Only
		/// width, height, desc, selected and aspectRatio are written, so Available and the rate,
		/// quality and frame limits are not included.
		/// </summary>
		public string ToXml()
		{
			var sb = new StringBuilder();
			foreach (var res in this)
			{
				var doc = new XmlDocument();
				doc.LoadXml("<resolution/>");

				Utils.SetAttribute(doc, doc.DocumentElement, "width", res.Width.ToString());
				Utils.SetAttribute(doc, doc.DocumentElement, "height", res.Height.ToString());
				Utils.SetAttribute(doc, doc.DocumentElement, "desc", res.Desc);
				Utils.SetAttribute(doc, doc.DocumentElement, "selected", res.Selected ? "1" : "0");
				Utils.SetAttribute(doc, doc.DocumentElement, "aspectRatio", res.AspectRatio);

				sb.Append(doc.OuterXml);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Returns a JSON list of the resolutions in this collection.
		/// </summary>
		public string ToJson()
		{
			var sb = new StringBuilder();
			sb.Append("[");
			foreach (var res in this)
			{
				// The length is 1 only before the first item, so each later item is preceded by a
				// comma.
				sb.Append((sb.Length > 1) ? ",{" : "{");
				// Width and height go through the same string encoder as the text fields.
				sb.Append(string.Format("{0}:{1}", QuameLix.CommonUtils.Utils.EncodeJsString("width"), QuameLix.CommonUtils.Utils.EncodeJsString(res.Width.ToString())));
				sb.Append(string.Format(",{0}:{1}", QuameLix.CommonUtils.Utils.EncodeJsString("height"), QuameLix.CommonUtils.Utils.EncodeJsString(res.Height.ToString())));
				sb.Append(string.Format(",{0}:{1}", QuameLix.CommonUtils.Utils.EncodeJsString("desc"), QuameLix.CommonUtils.Utils.EncodeJsString(res.Desc)));
				sb.Append(string.Format(",{0}:{1}", QuameLix.CommonUtils.Utils.EncodeJsString("aspectRatio"), QuameLix.CommonUtils.Utils.EncodeJsString(res.AspectRatio)));
				// LongDesc is read after aspectRatio is written. For an item whose AspectRatio was
				// empty, the aspectRatio field holds that empty value while text already shows the
				// computed ratio, and the item now has AspectRatio set.
				sb.Append(string.Format(",{0}:{1}", QuameLix.CommonUtils.Utils.EncodeJsString("text"), QuameLix.CommonUtils.Utils.EncodeJsString(res.LongDesc)));
			    sb.Append("}");
			}
			sb.Append("]");
			return sb.ToString();
		}

		#endregion


		#endregion

		#region Equality Members

		#region Implementation of ICloneable

		public object Clone()
		{
			return this.Copy();
		}

		#endregion

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj)) return false;
			if (ReferenceEquals(this, obj)) return true;
			if (obj.GetType() != typeof (ResolutionList)) return false;
			return Equals((ResolutionList) obj);
		}

		/// <summary>
		/// Compares only the positions both lists have, so [A] equals [A, B] and an empty list
		/// equals any list.
		/// </summary>
		public bool Equals(ResolutionList other)
		{
			var result = true;

			var shorterList = this.Count > other.Count ? other : this;
			var longerList = this.Count > other.Count ? this : other;

			for (var i = 0; i < shorterList.Count; i++)
			{
				if (!shorterList[i].Equals(longerList[i]))
				{
					result = false;
					break;
				}
			}

			return result;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public static bool operator ==(ResolutionList left, ResolutionList right)
		{
			if (ReferenceEquals(left, right)) return true;
			if (ReferenceEquals(left, null) || ReferenceEquals(right, null)) return false;
			return left.Equals(right);
		}

		public static bool operator !=(ResolutionList left, ResolutionList right)
		{
			return !(left == right);
		}

		#endregion

		#region List members override

		/// <summary>
		/// Sorts by width, then height, then description.  No aspect ratio comparison is done.
		/// </summary>
		public new void Sort()
		{
			// This Sort hides List.Sort rather than overriding it, so Sort called through a
			// List<Resolution> reference uses the default comparer. Here 1280 by 720 sorts before
			// 1920 by 1080, and two 1920 by 1080 entries are ordered by Desc with null first.
			Sort(delegate (Resolution res1, Resolution res2)
			{
				// A null first argument returns -1 even when both are null.
				if (res1 == null) return -1;
				if (res2 == null) return 1;
				var initial = res1.Width.CompareTo(res2.Width);
				if (initial != 0) return initial;
				var second = res1.Height.CompareTo(res2.Height);
				if (second != 0) return second;
				return string.Compare(res1.Desc, res2.Desc);
			});
		}

		#endregion
	}
}
