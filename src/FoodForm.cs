/// <summary>
/// Food form: None (0), Solid (1) or Fluid (2).
/// </summary>
public enum FoodForm
{
	None,
	Solid,
	Fluid
}
