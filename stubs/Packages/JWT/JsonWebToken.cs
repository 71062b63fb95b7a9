// Stand-in for the UnityEngine.JWT plug-in: JSON Web Token encoding handed on to the JWT package (Jwt.Net).
using System.Collections.Generic;
using global::JWT.Algorithms;
using global::JWT.Builder;

namespace UnityEngine.JWT
{
    public enum JwtHashAlgorithm
    {
        HS256
    }

    public static class JsonWebToken
    {
        public static string Encode(IDictionary<string, object> payload, string key, JwtHashAlgorithm algorithm)
        {
            JwtBuilder builder = JwtBuilder.Create().WithAlgorithm(new HMACSHA256Algorithm()).WithSecret(key);
            foreach (KeyValuePair<string, object> claim in payload)
            {
                builder.AddClaim(claim.Key, claim.Value);
            }
            return builder.Encode();
        }
    }
}
