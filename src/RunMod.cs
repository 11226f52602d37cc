/// <summary>
/// Abstract base for run modifiers: subclasses set modID and the hook flags, and override whichever
/// empty virtual hooks they need.
/// </summary>
public abstract class RunMod {
	
	public string modID = "UnknownRunMod";
	
	public bool activateImmediately=true;
	
	public bool useOnLevelWasLoaded=false;
	public bool useOnLoadComplete=false;
	
	protected RunMod(){
		
	}
	
	public virtual void Activate(){
		
	}
	public virtual void Deactivate(){
		
	}
	public virtual void OnLoadComplete(){
		
	}
	public virtual void OnLevelWasLoaded(){

	}

}
