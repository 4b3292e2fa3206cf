/// <summary>
/// None is explicitly -1, so NotFulfil is 0 and Fulfil is 1; the default is therefore NotFulfil.
/// </summary>
public enum ObjectiveResultEnum
{
    None = -1,
    NotFulfil,
    Fulfil
}
