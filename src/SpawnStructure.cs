using UnityEngine;

[RequireComponent(typeof(CaptureStructure))]
public class SpawnStructure : UnitController {
    /// <summary>
    /// Spawns units for whichever player currently owns the captured structure.
    /// </summary>
    private CaptureStructure capSys;

    protected override void Start() {
        base.Start();
        capSys = GetComponent<CaptureStructure>();
    }

    protected override void Update () {
        base.Update();
        CheckOwner();
    }

    private void CheckOwner() {
        int index = capSys.Owner;
        // An owner of -1 means not captured; spawning stays with the previous owner. Players shrinks
        // as players die, so the owner is looked up by its index, not its position in the list.
        if (index != -1) {
            if (owner == null || owner.PlayerIndex != index) {
                owner = GameController.Instance.Players.Find(p => p.PlayerIndex == index);
            }
        }
    }
    
}
