/*
 * Keeps a sorted list of .jpg files found under one root folder and hands out the flagged ones one
 * at a time. Each key is a path relative to that root, flagged 1 when the path falls in the
 * current date window. Files no larger than JPS_Static.MinimamImgSize are left out. Each call to
 * getImgFullPath sets the saver form's animation timer interval. When the list runs out, the
 * method rebuilds it over a window reaching further back and reports a block switch so the caller
 * can move to another folder.
 */
using JapanSoraImgDownloader;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace JapanSoraScreenSaver
{
    class cImgDispABlock
    {
        SortedList<String, String> ImgFileList = new SortedList<String, String>();

        String strHddTopPath;

        /// <summary>
        /// Grows by one on every rebuild and scales how far back the window reaches: the
        /// constructor uses offset -3 and leaves this at 2, so later rebuilds use -14, -21, -28 and
        /// so on.
        /// </summary>
        int intDispTimes = 1;
        int intImgFileListIndex;
        /// <summary>
        /// Index in the current list of the last entry returned, kept so that file can be handed
        /// back once more after a rebuild.
        /// </summary>
        int intLastImgIndex;

        const string strImgFileListFileName = "ImgFile_LIST.txt";
        public cImgDispABlock(String aHddPath)
        {
            strHddTopPath = aHddPath;
            intImgFileListIndex = 0;

            String strPrevDate = JCalc.GetPrevDateString(-1 * 3 * (intDispTimes++));
            makeFileList(strPrevDate, "2222\\11\\11");
        }

        private int makeFileList()
        {
            String strPrevDate = JCalc.GetPrevDateString(-1 * 7 * (intDispTimes++));
            return makeFileList(strPrevDate, "2222\\11\\11");
        }

        private void makeFirstFileList()
        {
        }

        private int makeFileList(String strDateStart, String strDateEnd)
        {
            // Any exception ends the scan and keeps the entries added so far; the method returns 0
            // in every case.
            try
            {
                ImgFileList = null;
                ImgFileList = new SortedList<string, string>();

                // Date strings carry backslashes between their parts, which are removed so the
                // text parses as yyyyMMdd.
                DateTime dateStart = DateTime.ParseExact(strDateStart.Replace("\\", ""), "yyyyMMdd", null);
                DateTime dateEnd = DateTime.ParseExact(strDateEnd.Replace("\\", ""), "yyyyMMdd", null);



                // Scanning starts one month before the start date's month and moves month by month
                // until it reaches the end date.
                DateTime dateTopMonth = JCalc.GetPrevMonth(dateStart);

                for (DateTime dateWriteMonth = dateTopMonth; dateWriteMonth < dateEnd; dateWriteMonth = JCalc.GetNextMonth(dateWriteMonth))
                {
                    String strMonth = JCalc.GetDate2FolderString(dateWriteMonth);
                    strMonth = strMonth.Substring(0, 7);

                    if (Directory.Exists(strHddTopPath + strMonth))
                    {
                        foreach (string fFilePath in Directory.EnumerateFiles(strHddTopPath + strMonth, "*.jpg", SearchOption.AllDirectories))
                        {
                            String strRelativePath = fFilePath.Substring(strHddTopPath.Length).Replace("/", "\\");
                            FileInfo fi = new FileInfo(fFilePath);

                            if (JPS_Static.MinimamImgSize < fi.Length)
                            {
                                // The flag comes from plain string order: a relative path is
                                // marked 1 when its text sorts at or after the start string and at
                                // or before the end string. Files outside that range still go into
                                // the list, marked 0.
                                int intCmpStart = strDateStart.CompareTo(strRelativePath);
                                int intCmpEnd = strDateEnd.CompareTo(strRelativePath);
                                if (intCmpStart <= 0 && 0 <= intCmpEnd)
                                    ImgFileList.Add(strRelativePath, "1");
                                else
                                    ImgFileList.Add(strRelativePath, "0");
                            }
                        }
                    }
                }
            }
            catch
            {

            }

            return 0;
        }



        public string getImgFullPath(SaverForm SaverFormObj, out Boolean boolBlockSwitch)
        {
            boolBlockSwitch = false;

            while (intImgFileListIndex < ImgFileList.Count)
            {
                if ("1" == ImgFileList.Values[intImgFileListIndex])
                {
                    SaverFormObj.timerAnimation.Interval = JPS_Static.IntIntervalScreenSaverWrite;

                    intLastImgIndex = intImgFileListIndex;
                    return strHddTopPath + ImgFileList.Keys[intImgFileListIndex++];
                } else
                {
                    intImgFileListIndex++;
                }
            }

            // Reached only when no flagged entry remains from the current index on. A non-empty
            // list restarts at 0 with the long interval, and an empty list keeps the normal
            // interval.
            if (0 < ImgFileList.Count && ImgFileList.Count == intImgFileListIndex)
            {
                intImgFileListIndex = 0;
                SaverFormObj.timerAnimation.Interval = JPS_Static.IntIntervalScreenSaverLongWrite;
            }
            else
            {
                SaverFormObj.timerAnimation.Interval = JPS_Static.IntIntervalScreenSaverWrite;
            }

            String strLastFile = null;

            if (0 < ImgFileList.Count)
            {
                // The last index has to be read before makeFileList replaces the list, because it
                // points into the old entries.
                if (intLastImgIndex <= ImgFileList.Count - 1)
                {
                    strLastFile = ImgFileList.Keys[intLastImgIndex];
                }
            }

            makeFileList();

            // The caller gets the switch flag together with the old list's last file, or null when
            // there was none.
            boolBlockSwitch = true;

            if (strLastFile == null)
            {
                return null;
            }
            else
            {
                return strHddTopPath + strLastFile;
            }
        }

    }
}
