/// <summary>
/// Base for relics that belong to a group item (parentGroupID): while the group item is not held,
/// each member applies its own mod; once a second member is held, the group item is created and
/// holds the members instead.
/// </summary>
public abstract class GroupMemberItem : Item
{
	public override void Activate()
	{
		// The group item, once created, holds this relic and activates it again.
		if (GroupItemCreated(parentGroupID)) { return; }
		SetModStatus(true);
	}

	public override void Deactivate()
	{
		SetModStatus(false);
	}

	protected abstract void SetModStatus(bool givenStatus);
}
