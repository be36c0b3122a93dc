/*
 * Looks up display strings in the resource set named by TEXT_RESOURCE_FILE inside this class's own
 * assembly, and can fill format placeholders in them. Any failure during lookup or formatting is
 * logged, and an empty string is returned.
 */
using BrameVan.Portable;
using BrameVan.Portable.Utils;
using System;
using System.Reflection;
using System.Resources;

namespace BrameVan.Common.Utils
{
    public class AppMessageDisplayUtils : MessageDisplayUtils
    {
        private const string TEXT_RESOURCE_FILE = "DisplayTexts";
        /// <summary>
        /// Static but assigned in the constructor, so each new instance replaces the single manager
        /// that all instances share.
        /// </summary>
        private static ResourceManager resourceManager;

        public AppMessageDisplayUtils()
        {
            resourceManager = new ResourceManager(TEXT_RESOURCE_FILE, typeof(AppMessageDisplayUtils).Assembly);
        }

        public override string GetDisplayText(string ResourceKey)
        {
            try
            {
                // A missing resource set throws, and that exception is caught below; a missing key
                // comes back from GetString as null.
                return resourceManager.GetString(ResourceKey);
            }
            catch (Exception Ex)
            {
                Portable.Utils.MessageLogger.Instance.LogMessage("Exception at MessageDisplayUtils.GetDisplayText: " + Ex.Message + "\r\n" + Ex.StackTrace);
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns display text with respect to resource key and resource value params
        /// </summary>
        /// <param name="ResourceKey"></param>
        /// <param name="ResourceValueParams"></param>
        /// <returns></returns>
        public override string GetDisplayText(string ResourceKey, object[] ResourceValueParams)
        {
            try
            {
                string Message = resourceManager.GetString(ResourceKey);

                // With null params the raw resource text is returned unformatted. Otherwise "{0}
                // of {1}" with {3, 5} gives "3 of 5".
                if (ResourceValueParams != null)
                {
                    // Throws if a placeholder index exceeds the array, e.g. "{2}" with two items,
                    // or if the key was missing and Message is null; both end in an empty string.
                    Message = string.Format(Message, ResourceValueParams);
                }
                return Message;
            }
            catch (Exception Ex)
            {
                MessageLogger.Instance.LogMessage("Exception at MessageDisplayUtils.GetDisplayText: " + Ex.Message + "\r\n" + Ex.StackTrace);
                return string.Empty;
            }
        }
    }
}
