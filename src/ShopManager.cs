/*
 * A client shop that fades in during PreRound, deducts weapon and defuse kit costs from a static
 * Money balance, and adds the amounts the server sends. Buying a gun spends the money locally
 * first, then hands off to WeaponManager.
 */
using RiptideNetworking;
using UnityEngine;

public class ShopManager : MonoBehaviour
{
    public static ShopManager Singleton;

    [SerializeField] WeaponData[] gunDatas;
    [SerializeField] CanvasGroup canvasGroup;
    [SerializeField] GameObject defuseButton;

    public static float Money = 1000000000;

    private void Awake() {
        if(Singleton)
        {
            Destroy(this);
            return;
        }

        Singleton = this;

        ResetState();
    }

    private void OnDestroy() {
        if (Singleton == this)
            Singleton = null;
    }

    public void ResetState() {
        canvasGroup.alpha = 0f;
        Money = 100000000;
    }

    private void Update() {
        // Alpha moves 2 per second toward 1 in PreRound and toward 0 otherwise, so a full fade
        // takes half a second.
        canvasGroup.alpha += (ClientPlayer.localPlayer.roundState == RoundState.PreRound ? 1 : -1) * Time.deltaTime * 2;

        // Input is blocked only once the shop is fully faded, so a partly visible shop still takes
        // clicks.
        if(canvasGroup.alpha == 0) {
            canvasGroup.interactable = false;
            canvasGroup.blocksRaycasts = false;
        }
        else {
            canvasGroup.interactable = true;
            canvasGroup.blocksRaycasts = true;
        }

        PlayerUI.Singleton.money.text = "$" + ShopManager.Money.ToString();

        if(ClientPlayer.localPlayer.isAttacker)
            defuseButton.SetActive(false);
        else
            defuseButton.SetActive(true);
    }

    public void PurchaseGun(int gunType) {
        foreach(WeaponData gun in gunDatas) {
            // The first entry that matches the type and is affordable wins, so 3000 money and a
            // 2900 cost leaves 100. If no entry qualifies, including for an unknown type, the
            // message below is shown.
            if((int)gun.type == gunType && Money >= gun.cost) {
                Money -= gun.cost;
                WeaponManager.Singleton.BuyWeapon(gunType);
                return;
            }
        }

        VisualMessageManager.DisplayVisualMessage("Cannot afford weapon", 2f);
    }

    public void PurchaseDefuseKit() {
        if(Money < 500) {
            VisualMessageManager.DisplayVisualMessage("Cannot afford weapon", 2f);
            return;
        }

        if(ClientPlayer.localPlayer.hasDefuseKit == true) {
            VisualMessageManager.DisplayVisualMessage("Already bought this item.", 1f);
            return;
        }

        Money -= 500;
        ClientPlayer.localPlayer.hasDefuseKit = true;
    }

    [MessageHandler((ushort)ServerToClientId.newMoneyValue)]
    static void ReceiveMoney(Message message) {
        // The server's value is added to the balance, not assigned.
        ShopManager.Money += message.GetInt();
    }
}
