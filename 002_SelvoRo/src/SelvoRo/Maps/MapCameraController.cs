using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// The map camera rig: Position is its x,z and Height its y; every move raises OnCameraMoved.
/// </summary>
public class MapCameraController : MonoBehaviour
{
	[SerializeField] private Camera mapCamera;

	public UnityEvent OnCameraMoved = new UnityEvent();

	public Camera Camera => mapCamera;

	public bool AllowUserInput { get; set; }

	public Vector2 Position
	{
		get => new Vector2(transform.position.x, transform.position.z);
		set => Move(new Vector3(value.x, transform.position.y, value.y));
	}

	public float Height
	{
		get => transform.position.y;
		set => Move(new Vector3(transform.position.x, value, transform.position.z));
	}

	private void Move(Vector3 position)
	{
		transform.position = position;
		OnCameraMoved.Invoke();
	}
}
