/*
 * Data contract holding the social login details in one member.
 */
using System.Runtime.Serialization;

namespace BriviRa.Quamelix.AddinFramework.Classes {
	[DataContract]
	public class AuthResult {
		[DataMember]
		public SocialInfo social;
	}
}
