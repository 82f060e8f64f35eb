using UnityEngine;

public class VirusData : MonoBehaviour
{
    // Názvy hodnot = texty, které posílají tlačítka kvízu (ComputerQuiz)
    public enum VirusColor { Red, Green, Blue, Yellow, Purple, Orange }
    public enum VirusShape { Round, Spiky, Rod }

    [Header("Vzhled viru")]
    public Sprite virusSprite;

    [Header("Správné odpovědi")]
    public VirusColor color;
    public bool isPulsating;
    public VirusShape shape;
}
