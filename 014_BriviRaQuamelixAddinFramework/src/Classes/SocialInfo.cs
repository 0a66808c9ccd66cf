/*
 * Data contract for one social login: token, secret and refresh values, name, picture and id,
 * nullable expiry and issue times, plus flags.
 */
namespace BriviRa.Quamelix.AddinFramework.Classes {
	using System.Runtime.Serialization;

	[DataContract]
	public class SocialInfo {
		[DataMember]
		public string token;

		[DataMember]
		public string secret;

		[DataMember]
		public string name;

		[DataMember]
		public string picture;

		[DataMember]
		public string id;

		[DataMember]
		public string refresh;

		[DataMember]
		public long? expires_in;

		[DataMember]
		public long? token_issued;

		[DataMember]
		public bool updated;

		[DataMember]
		public bool? isNew;
	}
}
