/*
 * Plays one shot. The effect moves to the source, and the bullet tweens to the target with DOTween
 * while the muzzle flash fades. On arrival the hit effect plays and OnHitTarget fires; a second
 * later the bullet is reset and the object goes back to HidePool.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

public class WeaponFireEffect : MonoBehaviour
{
    public GameObject muzzleFlash;
    public GameObject bullet;
    public ParticleSystem hitEffect;

    private Vector3 bulletStartPos;
    private Vector3 bulletEndPos;
    private Material muzzleMat;

    public UnityAction<WeaponFireEffect> OnHitTarget;
    
    public void Fire(Transform source, Vector3 target)
    {
        bulletStartPos = bullet.transform.localPosition;
        // Aims 0.6 units above the given point.
        target.y +=  0.6f;
        bulletEndPos = target;
        transform.position = source.position;
        transform.rotation = source.rotation;

        var distanceBetweenTiles = Vector3.Distance(source.transform.position, bulletEndPos)/LocalTile.sTileSize;
        // Two tiles per second: a target 4 tiles away takes 2 seconds.
        var travelTimeToTarget = distanceBetweenTiles/2;
        
        bullet.transform.DOMove(target, travelTimeToTarget).OnComplete(OnAnimComplete);

        // A private copy of the material is made once, so fading _Alpha leaves other flashes that
        // share the original untouched.
        if (muzzleMat == null)
        {
            var meshRend = muzzleFlash.GetComponent<MeshRenderer>();
            muzzleMat = new Material(meshRend.sharedMaterial);

            meshRend.sharedMaterial = muzzleMat;
        }

        // reset muzzle to visible
        muzzleMat.SetFloat("_Alpha", 1.0f);
        muzzleMat.DOFloat(0.0f, "_Alpha", 0.1f);


        hitEffect.transform.position = bulletEndPos;
        hitEffect.transform.LookAt(transform);
        // LookAt faces the shooter; the half turn points the effect away from it.
        hitEffect.transform.Rotate(0, 180, 0);
    }

    private void OnAnimComplete()
    {
        hitEffect.Play();
        
        if(OnHitTarget!=null)
            OnHitTarget.Invoke(this);
        
        StartCoroutine(Cleanup());
    }

    IEnumerator Cleanup()
    {
        yield return Yielders.Seconds(1.0f);
        hitEffect.Stop();
        bullet.transform.localPosition = bulletStartPos;

        HidePool.instance.Recycle(gameObject);
    }
}
