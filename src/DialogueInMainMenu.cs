//主菜单对话中的一句话
public class DialogueInMainMenu
{
    public string Name;
    public string Content;
}
