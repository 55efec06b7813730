/*
 * Copies the two tables a version 1 database has, hot-folder settings and settings, into a current
 * database. It works through contexts that the caller supplies and disposes. Each method upserts
 * row by row, saves once at the end and returns the result of that save.
 */
using SldData.SldData1;
using SldData2;
using Microsoft.EntityFrameworkCore;

namespace Upgrade
{


    internal class UpgradeVersion1
    {
        private SldDataEntities1 _sldDataEntitiesV1;
        private SldDataEntities _sldDataEntitiesOther;

        public UpgradeVersion1(SldDataEntities1 sldDataEntitiesV1, SldDataEntities sldDataEntitiesOther)
        {
            _sldDataEntitiesV1 = sldDataEntitiesV1;
            _sldDataEntitiesOther = sldDataEntitiesOther;
        }

        /// <summary>
        /// Hotfolder settings can be upgraded
        /// </summary>
        internal async Task<bool> UpgradeHotFolder()
        {

            foreach (var setting in _sldDataEntitiesV1.HotfolderSettings)
            {
                // Rows are matched by Id, so each hot-folder setting keeps its old Id. Running the
                // step again overwrites the existing rows rather than duplicating them.
                var myLookup = await _sldDataEntitiesOther.HotfolderSettings.FirstOrDefaultAsync(p => p.Id == setting.Id);
                if (myLookup == null)
                {
                    myLookup = new SldData2.HotfolderSetting();
                    myLookup.Id = setting.Id;
                    _sldDataEntitiesOther.HotfolderSettings.Add(myLookup);
                }

                // All seven fields are overwritten on every run, including on rows that already
                // existed in the target.
                myLookup.IndexIdPrint = setting.IndexIdPrint;
                myLookup.WidthIn = setting.WidthIn;
                myLookup.LengthIn = setting.LengthIn;
                myLookup.MediaNumber = setting.MediaNumber;
                myLookup.Border = setting.Border;
                myLookup.FolderName = setting.FolderName;
                myLookup.Printer = setting.Printer;
            }
            // Nothing reaches the target until this single save, which covers both the added rows
            // and the changed ones.
            return await Data.SaveEntityAsync(_sldDataEntitiesOther);

        }

        /// <summary>
        /// Settings can be upgraded
        /// </summary>
        internal async Task<bool> UpgradeSettings()
        {
            var fromSettings = _sldDataEntitiesV1.Settings;
            foreach (var setting in fromSettings)
            {
                // Settings are matched by name, not by Id. A new row takes the old Id, while an
                // existing row keeps its own Id and only its Value changes.
                var mySetting = await _sldDataEntitiesOther.Settings.FirstOrDefaultAsync(p => p.SettingName == setting.SettingName);
                if (mySetting == null)
                {
                    mySetting = new SldData2.Setting();
                    mySetting.SettingName = setting.SettingName;
                    mySetting.Id = setting.Id;
                    await _sldDataEntitiesOther.Settings.AddAsync(mySetting);
                }

                mySetting.Value = setting.Value;
            }
            return await Data.SaveEntityAsync(_sldDataEntitiesOther);

        }
    }
}
