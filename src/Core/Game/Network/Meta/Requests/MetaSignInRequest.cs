/*
 * Sign-in request named "signIn"; GetPayload copies Platform, PlatformUserId and PlatformData into
 * a new payload at call time. The dictionary reference is shared rather than copied, so later
 * edits to it also show in the payload.
 */
using System.Collections.Generic;
using Core.Game.Network.Common;
using Core.Game.Network.Meta.Handlers;
using Game.Utils;

namespace Core.Game.Network.Meta.Requests
{
	public class MetaSignInRequest : NetworkRequest<MetaSignInRequestPayload>
	{
		public MetaSignInRequest() : base("signIn")
		{}

		public string Platform { get; set; }
		public string PlatformUserId { get; set; }
		public Dictionary<string, object> PlatformData { get; set; }
		
		public override MetaSignInRequestPayload GetPayload()
		{
			return new MetaSignInRequestPayload
			{
				platform = Platform,
				platformUserId = PlatformUserId,
				platformData = PlatformData,
			};
		}
	}
	
	public class MetaSignInRequestPayload : INetworkPayload
	{
		public string platform;
		public string platformUserId;
		public Dictionary<string, object> platformData;

		/// <summary>
		/// MetaServer's request log uses this text, and Printify renders the platform data as {key
		/// =&gt; value;...}.
		/// </summary>
		public override string ToString()
		{
			return $"Platform: {platform}, PlatformUserId: {platformUserId}, PlatformData: {platformData.Printify()}";
		}
	}


}
