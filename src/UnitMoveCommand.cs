/*
 * Serializable move order holding a unit index and a destination; Execute passes both to the
 * controller's MoveUnit.
 */
using UnityEngine;

[System.Serializable]
public class UnitMoveCommand : ICommand {
    int target;
    SerializableVector3 to;
    
    public UnitMoveCommand(int target, Vector3 to) {
        this.target = target;
        this.to = to;
    }

    public void Execute(GameController controller) {
        controller.MoveUnit(target, to);
    }
}
