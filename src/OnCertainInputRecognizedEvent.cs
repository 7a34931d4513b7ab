using UnityEngine;
using UnityEngine.Events;

//识别到特定的语音输入结果后呼出的事件
public class OnCertainInputRecognizedEvent : UnityEvent
{
    //这个类属于是生成event，只是为了用起来方便，所以增加命名后缀，意在表示该变量属于event
}
