// Plain stand-in for Google.Apis.PlayIntegrity.v1: Google's Play Integrity service (device
// attestation) cannot be reached from this machine, so every decode request fails as an
// unreachable service would, and the caller's integrity check answers "not verified".
using System;
using System.Collections.Generic;
using Google.Apis.Services;

namespace Google.Apis.PlayIntegrity.v1
{
    public class PlayIntegrityService
    {
        /// <summary>
        /// The initializer is ignored here, so no credentials or HTTP client are set up, unlike the
        /// Google client library, whose service uses it to reach the Play Integrity API.
        /// </summary>
        public PlayIntegrityService(BaseClientService.Initializer initializer)
        {
            V1 = new V1Resource();
        }

        public V1Resource V1 { get; private set; }
    }

    public class V1Resource
    {
        /// <summary>
        /// The request body and the package name are both dropped here, while the library's request
        /// carries them to the decode call of the service.
        /// </summary>
        public DecodeIntegrityTokenRequest DecodeIntegrityToken(Data.DecodeIntegrityTokenRequest body, string packageName)
        {
            return new DecodeIntegrityTokenRequest();
        }

        public class DecodeIntegrityTokenRequest
        {
            public Data.DecodeIntegrityTokenResponse Execute()
            {
                throw new InvalidOperationException("The Play Integrity service cannot be reached from this machine.");
            }
        }
    }
}

namespace Google.Apis.PlayIntegrity.v1.Data
{
    public class DecodeIntegrityTokenRequest
    {
        public string IntegrityToken { get; set; }
    }

    public class DecodeIntegrityTokenResponse
    {
        public TokenPayloadExternal TokenPayloadExternal { get; set; }
    }

    public class TokenPayloadExternal
    {
        public DeviceIntegrity DeviceIntegrity { get; set; }
        public RequestDetails RequestDetails { get; set; }
        public AppIntegrity AppIntegrity { get; set; }
    }

    public class RequestDetails
    {
        public string Nonce { get; set; }
        public string RequestPackageName { get; set; }
    }

    public class AppIntegrity
    {
        public string AppRecognitionVerdict { get; set; }
    }

    public class DeviceIntegrity
    {
        public IList<string> DeviceRecognitionVerdict { get; set; }
    }
}
