/*
 * Lays out and fills one row of the ranking list. RankItemUpdate first picks one of three row
 * widths and column offsets from the rank: rank 1, even ranks, and the other odd ranks. It then
 * chooses a medal sprite or a numbered badge. Last, it copies the nickname, mission and time
 * strings into their labels unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class RankingItem : MonoBehaviour
{
    [SerializeField]
    private RectTransform objRect_ = null;

    [SerializeField]
    private RectTransform rankObjRect_ = null;

    [SerializeField]
    private RectTransform nickObjRect_ = null;

    [SerializeField]
    private RectTransform missionObjRect_ = null;

    [SerializeField]
    private RectTransform timeObjRect_ = null;

    [SerializeField]
    private Sprite[] rankSprite_ = null;

    [SerializeField]
    private Image rankIcon_ = null;

    [SerializeField]
    private Text rankText_ = null;

    [SerializeField]
    private Text nicknameText_ = null;

    [SerializeField]
    private Text missionCntText_ = null;

    [SerializeField]
    private Text timeText_ = null;

    //---------------------------------------------------------
    public void RankItemUpdate(int _rank, string _nick, string _mission, string _fTime)
    {
        // Rank 1 gets the widest row (1100) with its columns pushed outward. Even ranks use 1066
        // and the other odd ranks 1033, so rows 2, 3, 4 and 5 alternate between the two narrower
        // layouts. Only the width changes; the row keeps its current height.
        if (_rank == 1)
        {
            objRect_.sizeDelta = new Vector2(1100, objRect_.sizeDelta.y);
            rankObjRect_.anchoredPosition = new Vector2(-518, 0);
            nickObjRect_.anchoredPosition = new Vector2(-202, -2);
            missionObjRect_.anchoredPosition = new Vector2(175, -2);
            timeObjRect_.anchoredPosition = new Vector2(440, -2);
        }
        else if(_rank%2 == 0)
        {
            objRect_.sizeDelta = new Vector2(1066, objRect_.sizeDelta.y);
            rankObjRect_.anchoredPosition = new Vector2(-500, 0);
            nickObjRect_.anchoredPosition = new Vector2(-219, -2);
            missionObjRect_.anchoredPosition = new Vector2(158, -2);
            timeObjRect_.anchoredPosition = new Vector2(422.5f, -2);
        }
        else
        {
            objRect_.sizeDelta = new Vector2(1033, objRect_.sizeDelta.y);
            rankObjRect_.anchoredPosition = new Vector2(-483, 0);
            nickObjRect_.anchoredPosition = new Vector2(-235.5f, -2);
            missionObjRect_.anchoredPosition = new Vector2(142, -2);
            timeObjRect_.anchoredPosition = new Vector2(406, -2);
        }

        // Rank Info
        if(_rank <= 3)
        {
            // Ranks 1 to 3 show sprites 0 to 2 with no text; rank 2, for example, uses
            // rankSprite_[1]. The rank must be at least 1 here.
            rankIcon_.sprite = rankSprite_[_rank - 1];
            rankText_.text = string.Empty;
        }
        else
        {
            // Ranks from 4 down share sprite 3 with the number written over it, so rankSprite_
            // needs at least four entries.
            rankIcon_.sprite = rankSprite_[3];
            rankText_.text = _rank.ToString();
        }

        // Nickname
        nicknameText_.text = _nick;

        // Best Mission
        missionCntText_.text = _mission;

        // Rank Time
        timeText_.text = _fTime;
    }
}
