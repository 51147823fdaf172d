/*
 * Implemented by the scripts that listen to Helper.BroadCastToScene.
 */
public interface SceneEventInterface
{
	void OnSceneEvent(SceneEvent sceneEvent);
}
