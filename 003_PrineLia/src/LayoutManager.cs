/*
 * Chooses the layout the user starts with and stores it, together with the default layout, in
 * AppData. RestoreLayout loads the default first. It then tries, in order, a current-format layout
 * downloaded from the server, a downloaded legacy layout migrated onto the default through
 * LayoutMigrationBootstrapper, and a downloaded old-format layout run through the old-format
 * migrator. After these it falls back to the local cache, then to the default itself. Save writes
 * the current format to the path GetLayoutFromLocalCache reads first. MigrateLayout patches the
 * chosen layout so its trading container exists and has a name. Most failures are logged and
 * treated as a missing layout.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

using BrameVan.Portable.GlobalData;
using BrameVan.Portable.Serialization;
using BrameVan.Portable.Utils;
using BrameVan.Portable.GridAPI;
using System.Xml.Linq;

namespace PrineLia
{
    /// <summary>
    /// Layout manager
    /// </summary>
    public class LayoutManager
    {
        /// <summary>
        /// Loads doc view data.
        /// </summary>
        public static void RestoreLayout(bool LoadFromLocalCache = false)
        {
            // Loaded first because the legacy migration below writes onto this same object; it
            // also ends up as AppData.DefaultLayout.
            ApplicationLayout defaultApplicationLayout = RestoreDefaultLayout();
            object userLayout = null;

            string oldLayoutFileName = AppFileInfoHelper.GetUserOldLayoutFileName();
            string fxiProLayoutFileName = AppFileInfoHelper.GetFXProUserLayoutFileName();
            string layoutFileName = AppFileInfoHelper.GetUserLayoutFileName();

            // Downloaded files are considered only when a download happened and the caller did not
            // ask for the local cache. With LoadFromLocalCache true, control goes straight to the
            // cache read further down.
            if (AppData.ConfigFilesDownloaded != null && !LoadFromLocalCache)
            {
                #region Get Downloaded Layout

                if (AppData.ConfigFilesDownloaded.Keys.Contains(layoutFileName) && !string.IsNullOrEmpty(AppData.ConfigFilesDownloaded[layoutFileName]))
                {
                    // Deserialize the file content
                    byte[] byteArray = System.Text.Encoding.Unicode.GetBytes(AppData.ConfigFilesDownloaded[layoutFileName]);
                    // The downloaded text is re-encoded as UTF-16 little-endian bytes, without a
                    // byte-order mark, before it is deserialized.
                    MemoryStream stream = new MemoryStream(byteArray);

                    userLayout = SerializationUtils.Instance.DeserializeXML(stream, typeof(ApplicationLayout));

                    if (userLayout != null)
                    {
                        MessageLogger.Instance.LogMessage("Layout file downloaded from server is used.");
                    }
                }

                #endregion

                #region FXIPro User Layout

                else if (AppData.ConfigFilesDownloaded.Keys.Contains(fxiProLayoutFileName) && !string.IsNullOrEmpty(AppData.ConfigFilesDownloaded[fxiProLayoutFileName]))
                {
                    try
                    {
                        // Consulted only when no current-format layout was downloaded. A locally
                        // cached layout in either format takes precedence over the downloaded
                        // legacy one.
                        if (IsLayoutFileExistsInLocalCache())
                        {
                            userLayout = GetLayoutFromLocalCache();
                            
                            // If layout from local cache is ued, no need to load the layout again.
                            LoadFromLocalCache = false;
                        }

                        if (userLayout != null)
                        {
                            MessageLogger.Instance.LogMessage("Layout file from local cache is used. Downloaded FXIPro User Layout file is ignored");
                        }
                        else
                        {
                            string fxProLayoutXmlContent = AppData.ConfigFilesDownloaded[fxiProLayoutFileName];

                            XDocument fxiProLayoutDoc = XDocument.Parse(fxProLayoutXmlContent);
                            // Migration writes onto defaultApplicationLayout in place. From here
                            // on the user layout and AppData.DefaultLayout are the same object.
                            LayoutMigrationBootstrapper layoutMigrationHandler = new LayoutMigrationBootstrapper(fxiProLayoutDoc, defaultApplicationLayout);
                            layoutMigrationHandler.Run();
                            userLayout = defaultApplicationLayout;

                            MessageLogger.Instance.LogMessage("Migrated FXIPro User Layout file is used.");
                        }
                    }
                    catch (Exception ex)
                    {
                        // A parse or migration failure leaves userLayout null, so the old-format
                        // and local-cache steps below still get a chance.
                        MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception occured while migrating user layout from FXPro application", ex);
                    }
                }

                #endregion
                
                #region Apply Download Layout

                // This check is not chained with else, so it runs after either branch above but
                // acts only when neither produced a layout.
                if (AppData.ConfigFilesDownloaded.Keys.Contains(oldLayoutFileName) && !string.IsNullOrEmpty(AppData.ConfigFilesDownloaded[oldLayoutFileName]) && userLayout == null)
                {
                    try
                    {
                        string oldLayoutFileXmlContent = AppData.ConfigFilesDownloaded[oldLayoutFileName];

                        // In case 'encoding="utf-8"' is available in the Xml - Migrator throw exception
                        // Otherwise an exception occurs while migrating an old (Version 2) layout file
                        oldLayoutFileXmlContent = oldLayoutFileXmlContent.Replace("encoding=\"utf-16\"", string.Empty);
                        // Example: the declaration <?xml version="1.0" encoding="utf-8"?> becomes
                        // <?xml version="1.0" ?>. The stripped text is also what the task below
                        // saves.
                        oldLayoutFileXmlContent = oldLayoutFileXmlContent.Replace("encoding=\"utf-8\"", string.Empty);
                        // The save runs on the thread pool and is not awaited. Its errors are
                        // logged inside the task and do not affect which layout is chosen.
                        Task saveTask = new Task(new Action(() =>
                        {
                            // Save old user layout file if old file is downlaoded from the server
                            try
                            {
                                string oldUserLayoutFilePath = AppFileInfoHelper.GetUserOldLayoutFilePath();
                                // Passing false overwrites, so each download replaces the earlier
                                // local old-format file.
                                using (StreamWriter outfile = new StreamWriter(oldUserLayoutFilePath, false))
                                {
                                    outfile.Write(oldLayoutFileXmlContent);
                                }
                            }
                            catch (Exception saveEx)
                            {
                                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception occured while saving old user layout file to the disK", saveEx);
                            }
                        }));
                        saveTask.Start();

                        if (userLayout == null)
                        {
                            MessageLogger.Instance.LogMessage("Migrating downloaded Layout file '" + oldLayoutFileName + "'");
                            // A null result means migration failed; the local cache is tried next.
                            userLayout = OldOCXLayoutMigrator.GetMigratedLayout(oldLayoutFileXmlContent);
                            if (userLayout == null)
                            {
                                MessageLogger.Instance.LogMessage("Old Layout file '" + oldLayoutFileName + "' migration failed.");
                            }
                            else
                            {
                                MessageLogger.Instance.LogMessage("Migrated Layout file is used.");
                            }
                        }
                    }
                    catch (Exception ex)
                    { 
                        MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception occured while migrating user layout from FXPro application", ex); 
                    }
                }

                #endregion
            }

            // Reached with null after every failed step, or when the caller forced the cache; in
            // the forced case no downloaded layout was looked at.
            if (userLayout == null || LoadFromLocalCache)
            {
                userLayout = GetLayoutFromLocalCache();
                if (userLayout != null)
                {
                    MessageLogger.Instance.LogMessage("Layout file from local cache is used.");
                }
            }

            if (userLayout == null)
            {
                MessageLogger.Instance.LogMessage("User Layout file not found, Using default layout.");
                // The fallback makes the default object the user layout, so both AppData
                // properties then point to it.
                userLayout = defaultApplicationLayout;
            }
            else
            {
                var appLayout = userLayout as ApplicationLayout;
                // For the FX product, a layout that lacks dealing views or a trading container, or
                // has no panel links, counts as incompatible and is replaced by the default.
                // Example: DealingViews set but an empty DealingPanelLinks list is dropped. Other
                // products skip this check, so their MigrateLayout call relies on DealingViews
                // being set.
                if (ApplicationInfo.ProductCode == ProductCodes.FX)
                {
                    if (appLayout.DealingViews == null || appLayout.DealingViews.FXTradingWindowContainerLayoutObj == null || appLayout.DealingViews.DealingPanelLinks.Count == 0)
                    {
                        userLayout = defaultApplicationLayout;
                        MessageLogger.Instance.LogMessage("Incompatible layout file present, Using default layout.");
                    }
                    else
                    {
                        MigrateLayout(appLayout);
                    }
                }
                else
                {
                    MigrateLayout(appLayout);
                }
            }

            // Both values are assigned at the end, so AppData changes only once a layout has been
            // picked.
            AppData.DefaultLayout = defaultApplicationLayout;
            AppData.Layout = userLayout as ApplicationLayout;
        }

        /// <summary>
        /// Save Layout.
        /// </summary>
        /// <param name="AppLayout">Application Layout.</param>
        public static void Save(ApplicationLayout AppLayout)
        {
            try
            {
                // Writes to the path GetLayoutFromLocalCache tries first, so the saved layout is
                // the next one read from the cache. Failures are only logged, and callers get no
                // signal.
                string userLayoutFilePath = AppFileInfoHelper.GetUserLayoutFilePath();
                SerializationUtils.Instance.SerializeAsXML(userLayoutFilePath, typeof(ApplicationLayout), AppLayout);
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at LayoutManager.Save", ex);
            }
        }

        /// <summary>
        /// Restore Default Layout.
        /// </summary>
        /// <returns>application layout.</returns>
        private static ApplicationLayout RestoreDefaultLayout()
        {
            ApplicationLayout returnObj = null;

            try
            {
                // A missing or unreadable DefaultLayout.xml is logged, and the method falls
                // through to an empty ApplicationLayout, so it never returns null.
                string defaultLayoutFile = AppData.SystemDirectory + "DefaultLayout.xml";
                returnObj = (SerializationUtils.Instance.DeserializeXML(defaultLayoutFile, typeof(ApplicationLayout))) as ApplicationLayout;
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at LayoutManager.RestoreDefaultLayout", ex);
            }

            if (returnObj == null)
            {
                returnObj = new ApplicationLayout();
            }

            return returnObj;
        }

        /// <summary>
        /// Migrate Layout Settings.
        /// </summary>
        /// <param name="AppLayoutObj">Application layout object.</param>
        private static void MigrateLayout(ApplicationLayout AppLayoutObj)
        {
            // Assumes DealingViews is set. Adds a missing trading container, then names an unnamed
            // one; the Id is set to "DEFAULT" only together with the name, replacing any Id it
            // had.
            if (AppLayoutObj.DealingViews.FXTradingWindowContainerLayoutObj == null)
            {
                AppLayoutObj.DealingViews.FXTradingWindowContainerLayoutObj = new FXTradingWindowContainerLayout();
            }

            if (string.IsNullOrEmpty(AppLayoutObj.DealingViews.FXTradingWindowContainerLayoutObj.Name))
            {
                AppLayoutObj.DealingViews.FXTradingWindowContainerLayoutObj.Name = MessageDisplayUtils.Instance.GetDisplayText("ID_DEFAULT_TAB_NAME");
                AppLayoutObj.DealingViews.FXTradingWindowContainerLayoutObj.Id = "DEFAULT";
            }
        }

        /// <summary>
        /// Is Layout File Exists In Local Cache.
        /// </summary>
        /// <returns>return layout file exists in local cache.</returns>
        private static bool IsLayoutFileExistsInLocalCache()
        {
            bool returnValue = false;

            string userLayoutFilePath = AppFileInfoHelper.GetUserLayoutFilePath();
            string userOldLayoutFilePath = AppFileInfoHelper.GetUserOldLayoutFilePath();

            // True when either format exists. Unlike GetLayoutFromLocalCache it does not load the
            // file, so a true answer can still lead to a null layout.
            if (File.Exists(userLayoutFilePath) || File.Exists(userOldLayoutFilePath))
            {
                returnValue = true;
            }

            return returnValue;
        }

        /// <summary>
        /// Get Layout From Local Cache.
        /// </summary>
        /// <returns>layout from local cache.</returns>
        private static object GetLayoutFromLocalCache()
        {
            string userLayoutFilePath = AppFileInfoHelper.GetUserLayoutFilePath();
            string userOldLayoutFilePath = AppFileInfoHelper.GetUserOldLayoutFilePath();
            object userLayout = null;
            
            try
            {
                // The current-format file takes precedence. The old-format file is read only when
                // the current one is absent, not when it fails to load; any exception is logged
                // and null is returned.
                if (File.Exists(userLayoutFilePath))
                {
                    userLayout = SerializationUtils.Instance.DeserializeXML(userLayoutFilePath, typeof(ApplicationLayout));
                }
                else if (File.Exists(userOldLayoutFilePath))
                {
                    string oldLayoutFileXml = string.Empty;
                    using (StreamReader sr = new StreamReader(userOldLayoutFilePath))
                    {
                        oldLayoutFileXml = sr.ReadToEnd();
                    }

                    MessageLogger.Instance.LogMessage("Migrating Local Layout file '" + userOldLayoutFilePath + "'");
                    // Migration happens in memory only and nothing here writes the result back, so
                    // the old file is migrated again on each read until a Save writes the current
                    // format.
                    userLayout = OldOCXLayoutMigrator.GetMigratedLayout(oldLayoutFileXml);
                    if (userLayout == null)
                    {
                        MessageLogger.Instance.LogMessage("Old Layout file '" + userOldLayoutFilePath + "' migration failed.");
                    }
                    else
                    {
                        MessageLogger.Instance.LogMessage("Migrated Layout file is used.");
                    }
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at LayoutManager.GetLayoutFromLocalCache, Layout file Name:" + userLayoutFilePath, ex);
            }

            return userLayout;
        }
    }
}
