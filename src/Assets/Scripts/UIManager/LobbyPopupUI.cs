/*
 * Runs the lobby's settings popup. UpdatePopupSetting reads the player data and shows one of each
 * on/off pair for music and effects. OnClickHowToPlay opens the popup with its how-to-play panel
 * and keeps the caller's callback. OnClickHowToPlayClose calls that callback, if any, then hides
 * the popup; since OnDisable clears the callback, it runs at most once per opening.
 */
using UnityEngine;

public class LobbyPopupUI : MonoBehaviour
{
    [SerializeField] private GameObject bgmOnObject_ = null;
    [SerializeField] private GameObject bgmOffObject_ = null;
    [SerializeField] private GameObject sfxOnObject_ = null;
    [SerializeField] private GameObject sfxOffObject_ = null;
    [SerializeField] private GameObject howToPlayObj_ = null;
    [SerializeField] private GameObject reviewObj_ = null;

    private System.Action howToPlayClose_ = null;

    public void UpdatePopupSetting()
    {
        Defines.PlayerData data = GameDataManager.Instance.GetPlayerData;
        bgmOnObject_.SetActive(data.bgm_);
        bgmOffObject_.SetActive(!data.bgm_);
        sfxOnObject_.SetActive(data.sfx_);
        sfxOffObject_.SetActive(!data.sfx_);
    }

    //▶ 게임 방법, 닫으면 _onClose 호출
    public void OnClickHowToPlay(System.Action _onClose)
    {
        howToPlayClose_ = _onClose;
        gameObject.SetActive(true);
        howToPlayObj_.SetActive(true);
    }

    public void OnClickHowToPlayClose()
    {
        if (howToPlayClose_ != null)
        {
            howToPlayClose_();
        }
        gameObject.SetActive(false);
    }

    //▶ 팝업이 닫히면 그 안의 창도 닫고 콜백은 버림
    void OnDisable()
    {
        howToPlayObj_.SetActive(false);
        reviewObj_.SetActive(false);
        howToPlayClose_ = null;
    }

    //▶ 평가창
    public void OnClickReview()
    {
        reviewObj_.SetActive(true);
    }
}
