/// <summary>
/// Sets each wallet's cap: GoldWallet at 9999, PlatWallet at 999.
/// </summary>
public class GoldWallet : Wallet {
    public GoldWallet(int startBalance) : base(startBalance, 9999) {}
}

public class PlatWallet : Wallet {
    public PlatWallet(int startBalance) : base(startBalance, 999) {}
}
