/*
 * A coin pickup: once its pickup delay has run out and the player touches it, it first pays down
 * the player's gold debt and then credits whatever value is left. SetValue picks the coin's tier,
 * colour and value. Awake caches components, randomizes the move speed and calls Reset so the coin
 * starts uncollected. Collecting plays the "Pickup" animation, and Pickup emits a burst of
 * particles tinted with the sprite's current colour.
 */
using System;
using UnityEngine;
using Mathf = UnityEngine.Mathf;
using Random = UnityEngine.Random;

public class Gold : PickupItem
{
    public static Color goldTextColor = new Color(.9f, .85f, 0f, 1f);
    public static Color debtTextColor = new Color(0.7f, .65f, 0f, 1f);
    
    public Color bronzeColor;
    public Color silverColor;
    public Color goldColor;

    public const int bronzeCoinValue = 1;
    public const int silverCoinValue = 5;
    public const int goldCoinValue = 10;

    private Animator anim;
    private SpriteRenderer sprite;
    private ParticleSystem particleSystem;

    public int value;
    
    /// <summary>
    /// Set on the first qualifying contact, so later frames of the same overlap cannot collect the
    /// coin twice.
    /// </summary>
    private bool isCollected;
    private int debtValue;
    
    public override void Awake()
    {
        base.Awake();
        
        anim = gameObject.GetComponent<Animator>();
        sprite = gameObject.GetComponent<SpriteRenderer>();
        particleSystem = transform.Find("Particle System").GetComponent<ParticleSystem>();

        // Each coin gets its own base move speed, between 12 and 15.
        movement.moveSpeedStat.SetInitialBaseValue(Random.Range(12f, 15f));
        autoPickupDelay = 0.5f;
        Reset();
    }

    public override void Activate(bool disableActivationSFX = false)
    {
        base.Activate(disableActivationSFX);

        if (!disableActivationSFX)
        {
            SoundManager.PlayAudio("GoldSpawn");
        }
    }
    
    /// <summary>
    /// This runs on every frame of the overlap, so collection waits until the delay timer reaches
    /// zero and then happens only once.
    /// </summary>
    private void OnTriggerStay2D(Collider2D col)
    {
        if (autoPickupDelayTimer > 0)
        {
            return;
        }
        
        if (!isCollected && col.gameObject.tag == "Player")
        {
            isCollected = true;
            // Moves the coin onto the player, so the floating number and the pickup animation
            // appear at the player.
            transform.position = col.transform.position;
            
            // Debt is paid before any deposit. With a debt of 3 and a value of 5, the whole debt
            // is withdrawn and 2 is deposited. With a debt of 12 and a value of 10, 10 is
            // withdrawn, 2 stays owed, value becomes 0 and only the "CoinDebt" sound and number
            // play.
            debtValue = Player.goldDebtWallet.balance;
            if (debtValue > 0)
            {
                if (value >= debtValue)
                {
                    value -= debtValue;
                    Player.goldDebtWallet.Withdraw(Player.goldDebtWallet.balance);
                }
                else
                {
                    Player.goldDebtWallet.Withdraw(value);
                    SoundManager.PlayAudio("CoinDebt");
                    OverheadNumberPool.DisplayOverheadNumber("+" + value, transform.position, goldTextColor, OverheadNumber.defaultBorderColor, transform.position, transform, 0.5f, false, OverheadNumberIcon.None, CritType.Default);
                    value = 0;
                }
            }

            // The level and total counters are still updated when debt has reduced value to 0;
            // they just add nothing.
            GameController.levelGold += value;
            GameController.totalGold += value;
            if (value > 0)
            {
                Player.goldWallet.Deposit(value);
                OverheadNumberPool.DisplayOverheadNumber("+" + value, transform.position, goldTextColor, OverheadNumber.defaultBorderColor, transform.position, transform, 0.5f, false, OverheadNumberIcon.None, CritType.Default);
                SoundManager.PlayAudio("Coin");
            }

            anim.Play("Pickup", -1, 0);
        }
    }

    public void SetValue(CoinType coinType = CoinType.Bronze)
    {
        switch (coinType)
        {
            case CoinType.Bronze:
                sprite.color = bronzeColor;
                value = bronzeCoinValue;
                break;

            case CoinType.Silver:
                sprite.color = silverColor;
                value = silverCoinValue;
                break;

            case CoinType.Gold:
                sprite.color = goldColor;
                value = goldCoinValue;
                break;
        }
                
        anim.Play("Spin");
    }
    
    public void Pickup()
    {
        particleSystem.startColor = sprite.color;
        particleSystem.Emit(6);
    }
    
    public override void Reset()
    {
        base.Reset();

        // Clearing the flag lets a reset coin be collected again.
        isCollected = false;
    }
}
