using UnityEngine;

// Dvířka tuby se otáčejí stejně jako dveře přechodové komory
public class TubeDoor : AirlockDoor
{
    // Čte PneumaticTube (bezpečnostní pojistka)
    public bool IsOpen => isOpen;

    public void ToggleDoor()
    {
        if (isOpen) CloseDoor();
        else OpenDoor();
    }
}
