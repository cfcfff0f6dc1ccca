/*
 * Alternates between two image folders, each served by its own cImgDispABlock, and returns the
 * next image path for the saver form. The active block is asked first. When it reports a block
 * switch, the next call goes to the other block. The most recent path is cached for
 * GetLastFullpath.
 */
using JapanSoraImgDownloader;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace JapanSoraScreenSaver
{
    class cImgDispTop
    {
        cImgDispABlock cImgDispABlock_HDFE;
        cImgDispABlock cImgDispABlock_Typhoon2048;

        JPS_Static.emumImgBlock aImg_Block;

        string strLastFullPath;
        bool boolBlockSwitch;
        Boolean boolBigMonitorSwitch = true;

        public cImgDispTop()
        {
            // Both block folders sit in the directory that holds the downloader path read from the
            // registry.
            String strDrive = Path.GetDirectoryName(JCalc.getRegJapanSora(JCalc.st_RegDownloaderPath));
            String strFolderPath = strDrive + "\\" + JPS_Static.Path_Kochi_HDFE + "\\";
            cImgDispABlock_HDFE = new cImgDispABlock(strFolderPath);

            strFolderPath = strDrive + "\\" + JPS_Static.Path_Typhoon_2048 + "\\";
            cImgDispABlock_Typhoon2048 = new cImgDispABlock(strFolderPath);


            aImg_Block = JPS_Static.emumImgBlock.Typhoon2048;

            // Both fields start equal, so the first call does not toggle the big monitor flag.
            BackemumImgBlock = JPS_Static.emumImgBlock.Typhoon2048;
        }

        public Dictionary<String, Image> imgDict = new Dictionary<String, Image>();

        JPS_Static.emumImgBlock BackemumImgBlock;
        public string GetNextFileFullpath(SaverForm SaverFormObj)
        {
            // The monitor flag flips only when Typhoon2048 is active and the previous call used
            // another block, so it changes once each time that block comes back.
            if ((JPS_Static.emumImgBlock.Typhoon2048 == aImg_Block) && (aImg_Block != BackemumImgBlock) && boolBigMonitorSwitch)
            {
                if (SaverFormObj.boolBigMonitor)
                    SaverFormObj.boolBigMonitor = false;
                else
                    SaverFormObj.boolBigMonitor = true;
            }
            BackemumImgBlock = aImg_Block;
            
            switch (aImg_Block)
            {
                case JPS_Static.emumImgBlock.HDFE:
                    strLastFullPath = cImgDispABlock_HDFE.getImgFullPath(SaverFormObj, out boolBlockSwitch);
                    break;
                case JPS_Static.emumImgBlock.Typhoon2048:
                    strLastFullPath = cImgDispABlock_Typhoon2048.getImgFullPath(SaverFormObj, out boolBlockSwitch);
                    break;

                default:
                    // An unknown block value fetches nothing: the cached path and the previous
                    // switch flag are reused, and the swap below leaves HDFE active, or moves on
                    // to Typhoon2048 when that earlier flag is still true.
                    aImg_Block = JPS_Static.emumImgBlock.HDFE;
                    break;
            }

            if (boolBlockSwitch)
            {
                switch (aImg_Block)
                {
                    case JPS_Static.emumImgBlock.HDFE:
                        aImg_Block = JPS_Static.emumImgBlock.Typhoon2048;
                        break;
                    case JPS_Static.emumImgBlock.Typhoon2048:
                        aImg_Block = JPS_Static.emumImgBlock.HDFE;
                        break;
                    default:
                        aImg_Block = JPS_Static.emumImgBlock.Typhoon2048;
                        break;
                }
            }

            return strLastFullPath;
        }

        public string GetLastFullpath()
        {
            return strLastFullPath;
        }



    }
}
