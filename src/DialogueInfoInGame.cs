//对话面板中的一句话
public class DialogueInfoInGame
{
    public string Name;
    public string Content;
}
