using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Handles situations where the player is shown and awarded some rewards, automatically opening chests in a fun way <br></br>
/// In cards mode, there are two different card rows <br></br>
/// One row uses the default cardContainer, and another one that is created once the count of rewards will go above a defined threshold <br></br>
/// </summary>
public class UIRewards : MonoBehaviour
{
    [SerializeField] private SuperButton sbtnClaim;
    [Header("Reward Cards")]
    [SerializeField] private Transform cardPoolContainer;
    [SerializeField] private UIRewardCard rewardCardPrefab;
    [SerializeField] private Transform rewardCardContainer;
    [SerializeField] private Transform rewardCardContainer2;
    [SerializeField] private int maxRewardCardPerRow;
    [SerializeField] private Transform chestRoot;

    private bool hasFinishedReveal = false;
    private ChestTypes chestType;
    private GameObject chestInstance;
    private ObjectPool<UIRewardCard> rewardCardPool = new ObjectPool<UIRewardCard>();
    private List<UIRewardCard> activeCards = new List<UIRewardCard>();
    private IEnumerator revealCr;
    private Action closeAction;

    private RewardRequest rewardCollection;

    private void Awake()
    {
        rewardCardPool.SetAttachTransform(rewardCardContainer);
        rewardCardPool.SetPoolTransform(cardPoolContainer);
    }

    private void OnEnable()
    {
        hasFinishedReveal = false;
    }
    
    public void ClaimReward()
    {
        // Claim presses before the reveal finishes are ignored, and the cards stay out.
        if (hasFinishedReveal)
        {
            PanelManager.Instance.DisableScreen(PanelID.Rewards);
            for (int i = 0; i < activeCards.Count;i++)
            {
                rewardCardPool.Recycle(activeCards[i]);
            }
            activeCards.Clear();
            closeAction?.Invoke();
        }
    }

    // Update is called once per frame
    public void Update()
    {
        // A tap before the reveal completes stops the timed reveal, shows every card at once and
        // enables claiming.
        if(!hasFinishedReveal && Input.GetMouseButtonDown(0))
        {
            if (revealCr != null)
            {
                StopCoroutine(revealCr);
            }
            for(int i = 0; i < activeCards.Count; i++)
            {
                activeCards[i].RevealCard(true);
            }

            hasFinishedReveal = true;
            sbtnClaim.interactable = true;
        }
    }

    /// <summary>
    /// Queues up the reward indicated to be shown<br/>
    /// If a chest is provided, a chest animation will be shown before cards are revealed, and will be opened with vfx/sfx/etc
    /// </summary>
    /// <param name="_rewardCollection">Collection of the rewards</param>
    /// <param name="_chestType">Active chest type to simulate opening prior to showing rewards</param>
    /// <param name="_shownAction">Callback when shown</param>
    public void QueueReward(RewardRequest _rewardCollection, ChestTypes _chestType = ChestTypes.None, Action _shownAction = null)
    {
        PanelManager.Instance.EnableScreen(PanelID.Rewards);
        rewardCollection = _rewardCollection;
        chestType = _chestType;
        closeAction = _shownAction;
        BeginRewards();
    }
    private void BeginCards()
    {
        // Cards still out from an earlier queue are returned before new ones are dealt.
        rewardCardPool.RecycleAllActive();
        activeCards.Clear();

        // A previous call may have left the pool attaching to the second row, so reset it to the
        // first.
        rewardCardPool.SetAttachTransform(rewardCardContainer);
        int index = 0;
        if (rewardCollection.coins > 0)
        {
            UIRewardCard card = rewardCardPool.RetrieveOrCreate(rewardCardPrefab, true);
            activeCards.Add(card);
            card.InitCard(UIRewardCard.RewardType.Coins, rewardCollection.coins);
            index++;
        }
        if(rewardCollection.gems > 0)
        {
            UIRewardCard card = rewardCardPool.RetrieveOrCreate(rewardCardPrefab, true);
            activeCards.Add(card);
            card.InitCard(UIRewardCard.RewardType.Gems, rewardCollection.gems);
            index++;
        }
        if (rewardCollection.xp > 0)
        {
            UIRewardCard card = rewardCardPool.RetrieveOrCreate(rewardCardPrefab, true);
            activeCards.Add(card);
            card.InitCard(UIRewardCard.RewardType.Xp, rewardCollection.xp);
            index++;
        }

        // Currency cards count toward the total, so coins, gems and xp plus 4 items gives 7 cards
        // and a halfCount of 4.
        int iCnt = rewardCollection.items.Count + index;
        int halfCount = Mathf.CeilToInt(iCnt / 2f);
        // The second row is used only when the total exceeds maxRewardCardPerRow. Currency cards
        // are placed before the item loop, so they always sit in the first row.
        bool useSecondRow = iCnt > maxRewardCardPerRow;
        if(rewardCardContainer2.parent.gameObject.activeSelf != useSecondRow)
        {
            rewardCardContainer2.parent.gameObject.SetActive(useSecondRow);
        }
        for (int i = 0; i < rewardCollection.items.Count;i++)
        {
            // Once it switches, the attach transform stays on the second row for the remaining
            // items.
            if(useSecondRow && index >= halfCount)
            {
                rewardCardPool.SetAttachTransform(rewardCardContainer2);
            }
            var item = GameMaster.InventoryManager.GetItemDefaults(rewardCollection.items[i]);
            var remoteId = item.ItemId;
            UIRewardCard card = rewardCardPool.RetrieveOrCreate(rewardCardPrefab, true);
            activeCards.Add(card);
            card.InitCard(UIRewardCard.RewardType.Item, 1, remoteId);
            index++;
        }
        // Claim stays disabled until every card is revealed or the reveal is skipped by a tap.
        sbtnClaim.interactable = false;
        revealCr = DisplayRewardsCr();
        StartCoroutine(revealCr);
    }

    private void BeginRewards()
    {
        // Removes a chest left over from a previous queue before starting a new one.
        if(chestInstance)
        {
            Destroy(chestInstance);
        }
        if (chestType == ChestTypes.None)
        {
            BeginCards();
        }
        else
        {
            var prefab = DataLoader.GlobalResources.GetChestData(chestType).openAnim;
            chestInstance = Instantiate(prefab, chestRoot);
            // Cards are dealt only when the chest animation raises its event, which also destroys
            // the chest.
            chestInstance.GetComponent<AnimationEventRelay>().onTriggered += AnimEventOpenChestComplete;
        }
    }

    private IEnumerator DisplayRewardsCr()
    {
        for (int i = 0; i < activeCards.Count; i++)
        {
            activeCards[i].RevealCard(false);
            // Waits half a second between cards, with the skip flag passed as the condition.
            yield return EdUtils.TimerLoopWithCondition(0.5f, () => hasFinishedReveal);
        }
        sbtnClaim.interactable = true;
    }

    /// <summary>
    /// Callback event for chest animation completing
    /// </summary>
    /// <param name="_index">AnimEvent index</param>
    public void AnimEventOpenChestComplete(int _index)
    {
        Destroy(chestInstance);
        BeginCards();
    }
}
