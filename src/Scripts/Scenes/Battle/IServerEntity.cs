/*
 * Read-only identity, owner and 2D position of an entity as the server reports it.
 */
namespace Scripts.Scenes.Battle {
    public interface IServerEntity {
        string Type { get; }
        string OwnerID { get; }
        string ID { get; }
        UnityEngine.Vector2 Pos { get; }
    }
}
