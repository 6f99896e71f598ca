/// <summary>
/// wnd_bonus: shows the text it was given (NGUI markup).
/// </summary>
public class Window_Bonus : WindowBase
{
    public UILabel labelText;

    public override void Init(object init_params)
    {
        labelText.text = init_params as string;
    }
}
