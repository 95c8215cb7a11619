// Stand-in for Gravimage (a Gravatar URL helper): the image address of an e-mail on Gravatar, with the
// image Gravatar draws when the address has none.
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Gravimage
{
    public static class Gravimage
    {
        /// <summary>The image for an address without a Gravatar (Gravatar's "d" parameter, lower-cased).</summary>
        public enum DefaultImage
        {
            Mm,
            Mp,
            Identicon,
            MonsterId,
            Wavatar,
            Retro,
            Robohash,
            Blank
        }

        /// <summary>https://www.gravatar.com/avatar/{MD5 of the trimmed, lower-cased address}?d={avatarDefault}.</summary>
        public static Uri Get(string email, DefaultImage avatarDefault = DefaultImage.Mp)
        {
            using (var md5 = MD5.Create())
            {
                var hash = md5.ComputeHash(Encoding.UTF8.GetBytes((email ?? "").Trim().ToLowerInvariant()));
                var hex = string.Concat(hash.Select(b => b.ToString("x2")));
                return new Uri($"https://www.gravatar.com/avatar/{hex}?d={avatarDefault.ToString().ToLowerInvariant()}");
            }
        }
    }
}
