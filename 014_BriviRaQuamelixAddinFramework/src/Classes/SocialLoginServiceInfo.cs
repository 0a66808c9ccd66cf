/*
 * Data contract pairing a service name with its social login details.
 */
using System.Runtime.Serialization;

namespace BriviRa.Quamelix.AddinFramework.Classes {
	[DataContract]
	public class SocialLoginServiceInfo {
		[DataMember]
		public string service;

		[DataMember]
		public SocialInfo socialinfo;
	}
}
