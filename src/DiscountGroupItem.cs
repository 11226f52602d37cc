/// <summary>
/// Misc-category group item whose ID the discount items use as their parent group.
/// </summary>
public class DiscountGroupItem : GroupItem {
  public static string staticID = "DiscountGroupItem";

  public DiscountGroupItem() {
    ID = DiscountGroupItem.staticID;

    category = Item.Category.Misc;
  }
}
