// Stand-in for the Rewired input package (controller templates: IControllerTemplate,
// IControllerTemplateAxis), which src/Rewired/ControllerTemplateTalvebexTemps.cs builds on. No
// device has a template here; the game calls no member of them.
namespace Rewired
{
	/// <summary>A template (gamepad, flight pedals, ...) that a controller can implement.</summary>
	public interface IControllerTemplate { }

	/// <summary>An axis element of a controller template.</summary>
	public interface IControllerTemplateAxis { }
}

// The game's files name these Rewired namespaces in using lines but call nothing from them; one
// type each keeps the namespaces present.
namespace Rewired.Integration.UnityUI
{
	/// <summary>Stand-in for Rewired's UI input module; unused by the game's code.</summary>
	public class RewiredStandaloneInputModule { }
}

namespace Rewired.ComponentControls
{
	/// <summary>Stand-in for Rewired's on-screen component controls; unused by the game's code.</summary>
	public class ComponentControl { }
}

namespace Rewired.Dev
{
	/// <summary>Stand-in for Rewired's developer tools (action id constants); unused by the game's code.</summary>
	public class ActionIdFieldInfoAttribute : System.Attribute { }
}
