/// <summary>
/// Base for plain NPC token items that only carry an ID and the Misc category, with no activation
/// behavior. Each subclass below passes its own constant ID to this constructor.
/// </summary>
public class NpcTokenItem : Item{
	public NpcTokenItem(string givenID) : base(){
		ID = givenID;
		category = Category.Misc;
	}
}

public class TokenCursed : NpcTokenItem{
	/// <summary>
	/// Being a const, the ID can be referred to as TokenCursed.constID without creating an
	/// instance. The same holds for each token below.
	/// </summary>
	public const string constID = "TokenCursed";
	
	public TokenCursed() : base(constID){
	}
}

public class TokenShuffler : NpcTokenItem{
	public const string constID = "TokenShuffler";
	
	public TokenShuffler() : base(constID){
	}
}

public class TokenDoctor : NpcTokenItem{
	public const string constID = "TokenDoctor";
	
	public TokenDoctor() : base(constID){
	}
}

public class TokenPinata : NpcTokenItem{
	public const string constID = "TokenPinata";
	
	public TokenPinata() : base(constID){
	}
}

public class TokenTailor : NpcTokenItem{
	public const string constID = "TokenTailor";
	
	public TokenTailor() : base(constID){
	}
}

public class TokenCollector : NpcTokenItem{
	public const string constID = "TokenCollector";
	
	public TokenCollector() : base(constID){
	}
}

public class TokenBanker : NpcTokenItem{
	public const string constID = "TokenBanker";
	
	public TokenBanker() : base(constID){
	}
}
