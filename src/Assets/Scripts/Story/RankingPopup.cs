/*
 * Fills the ranking popup's header with the player's own nickname, best mission and best time, and
 * fills its list with RankingItem rows from a ranking request. UpdateRanking refreshes the header
 * on every call. It asks for the list only while contentParent_ has no children, so the rows are
 * built once and kept on later calls. Each entry's accPoint number packs a mission count and a
 * time as digits. The callback splits it into display strings before handing them to
 * RankItemUpdate.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Globalization;

public class RankingPopup : MonoBehaviour
{
    [SerializeField]
    private RankingItem rankItemResource_ = null;

    [SerializeField]
    private Transform contentParent_ = null;

    [SerializeField]
    private Text myNickname_ = null;

    [SerializeField]
    private Text myMission_ = null;

    [SerializeField]
    private Text myTime_ = null; 

    /// <summary>
    /// Result flag of the last ranking request, set inside the callback.
    /// </summary>
    private bool isRankingRequest = false;
    /// <summary>
    /// The "data" dictionary of the last successful ranking response, replaced on every successful
    /// callback.
    /// </summary>
    public Dictionary<string, object> ranking_data = new Dictionary<string, object>();

    //--------------------------------------------------------------------------
    public void UpdateRanking()
    {
        // Default Info
        myNickname_.text = TORREREN_AppHelper.Instance.TORREREN_Nickname;
        myMission_.text = GameDataManager.Instance.GetPlayerData.bestMission_.ToString();

        // Best time in seconds, shown as minutes, seconds and the first two fractional digits.
        float fBestTime = GameDataManager.Instance.GetPlayerData.bestPlayTime_;
        // Appending ".0" guarantees the split yields a second part even for whole numbers. For
        // example, 75.25 becomes "75.25.0" and splits into 75, 25 and 0, while 75 becomes "75.0"
        // and splits into 75 and 0. The invariant culture keeps the dot as the separator on any
        // device locale.
        string[] sTemp = (fBestTime.ToString(CultureInfo.InvariantCulture) + ".0").Split('.'); // whole seconds too
        if (sTemp.Length > 1)
        {
            int iMilliSec = 0;
            // Two or more fraction digits are cut to the first two. A single digit is scaled by
            // ten, so 75.5 shows 50 rather than 05.
            if (sTemp[1].Length > 1)
            {
                iMilliSec = int.Parse(sTemp[1].Substring(0, 2));
            }
            else
            {
                iMilliSec = int.Parse(sTemp[1]) * 10;
            }

            int iMin = (int)fBestTime / 60;
            // Worked example: 75.25 seconds gives minute 1, second 15 and fraction 25, shown as
            // 01:15:25.
            myTime_.text = string.Format("{0:00}:{1:00}:{2:00}", iMin, (int)fBestTime % 60, iMilliSec);
        }

        // Rows are requested only while the list is empty, so a popup that already has rows keeps
        // them and only the header above is refreshed.
        if (contentParent_.childCount < 1)
        {
            // Asks for the top 50 entries. The lambda runs when the response arrives and builds
            // one row per element of "top", in list order.
            TORREREN_AppHelper.Instance.Rank_ListRealtimeByCount(50, (bool _result, Dictionary<string, object> _data) =>
            {
                isRankingRequest = _result;

                if (isRankingRequest)
                {
                    ranking_data = _data["data"] as Dictionary<string, object>;

                    if (ranking_data.ContainsKey("top"))
                    {
                        List<object> resList = ranking_data["top"] as List<object>;

                        for (int i = 0; i < resList.Count; i++)
                        {
                            Dictionary<string, object> tempData = resList[i] as Dictionary<string, object>;

                            // Each row is a new instance of the template placed under the content
                            // transform. SetParent keeps world-space scale by default, so
                            // localScale is reset to one.
                            RankingItem newRankItem = Instantiate(rankItemResource_);
                            newRankItem.transform.SetParent(contentParent_);
                            newRankItem.transform.localScale = Vector3.one;

                            string nickname = string.Format("{0}", tempData["nickname"]);
                            string accPoint = string.Format("{0}", tempData["accPoint"].ToString());

                            string mission = "0";
                            string time = "0";
                            // accPoint digits are decoded by their count. Up to two digits are
                            // seconds, so "7" becomes 00:00:07.
                            if (accPoint.Length <= 2) // sec
                            {
                                time = string.Format("{0:00}:{1:00}:{2:00}", 0, 0, int.Parse(accPoint));
                            }
                            else if (accPoint.Length <= 4) // Min
                            {
                                string sTemp = string.Empty;
                                string sTemp1 = string.Empty;
                                // Three or four digits are minutes followed by two digits of
                                // seconds: "523" splits into 5 and 23, and "1234" into 12 and 34.
                                // The arguments are strings, so the 00 format is ignored. That is
                                // why the single-digit case writes its own leading zero, and "523"
                                // shows 00:05:23.
                                if (accPoint.Length % 2 != 0)
                                {
                                    sTemp = accPoint.Substring(0, 1);
                                    sTemp1 = accPoint.Substring(1);
                                }
                                else
                                {
                                    sTemp = accPoint.Substring(0, 2);
                                    sTemp1 = accPoint.Substring(2);
                                }

                                if (sTemp.Length == 1)
                                {
                                    time = string.Format("{0:00}:0{1:00}:{2:00}", 0, sTemp, sTemp1);
                                }
                                else
                                {
                                    time = string.Format("{0:00}:{1:00}:{2:00}", 0, sTemp, sTemp1);
                                }
                            }
                            else if (accPoint.Length <= 6) // Hour
                            {
                                string sTemp = string.Empty;
                                string sTemp1 = string.Empty;
                                string sTemp2 = string.Empty;
                                // Five or six digits add hours in front, split the same way:
                                // "12345" becomes 01:23:45 and "123456" becomes 12:34:56.
                                if (accPoint.Length % 2 != 0)
                                {
                                    sTemp = accPoint.Substring(0, 1);
                                    sTemp1 = accPoint.Substring(1, 2);
                                    sTemp2 = accPoint.Substring(3);
                                }
                                else
                                {
                                    sTemp = accPoint.Substring(0, 2);
                                    sTemp1 = accPoint.Substring(2, 2);
                                    sTemp2 = accPoint.Substring(4);
                                }

                                if (sTemp.Length == 1)
                                {
                                    time = string.Format("0{0:00}:{1:00}:{2:00}", sTemp, sTemp1, sTemp2);
                                }
                                else
                                {
                                    time = string.Format("{0:00}:{1:00}:{2:00}", sTemp, sTemp1, sTemp2);
                                }
                            }
                            else // push mission
                            {
                                // Above six digits, everything before the last six is the mission
                                // count, and the last six are hours, minutes and seconds. For
                                // example, "7012345" gives mission 7 and time 01:23:45.
                                mission = accPoint.Remove(accPoint.Length - 6);

                                string timeTemp = accPoint.Remove(0, mission.Length);
                                string sTemp = timeTemp.Substring(0, 2);
                                string sTemp1 = timeTemp.Substring(2, 2);
                                string sTemp2 = timeTemp.Substring(4);
                                time = string.Format("{0:00}:{1:00}:{2:00}", sTemp, sTemp1, sTemp2);
                            }

                            // The rank shown comes from the entry's own "rank" field, not from its
                            // position in the list.
                            newRankItem.RankItemUpdate(int.Parse(tempData["rank"].ToString()), nickname, mission, time);
                        }
                    }
                }
            });
        }
    }
}
