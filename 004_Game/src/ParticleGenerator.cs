/*
 * Pools sprite particles cloned from inactive child templates and animates them on the CPU each
 * frame. Awake splits maxCount evenly across the templates, fills one stack per template with
 * hidden clones and hides the templates. Update turns elapsed time into whole emission ticks, pops
 * clones from randomly chosen stacks and aims them inside a cone around direction. It then moves
 * every active particle by its speed plus gravity, resizes it from the size curve and returns it
 * to its own stack once its age reaches life. Play and Pause only toggle isPlay, which Update
 * checks first.
 */
using System.Collections.Generic;
using UnityEngine;
using Elsarex.Framework;

//компонент генератора партиклов
public class ParticleGenerator : MonoCached
{
    [SerializeField]
    private int maxCount = 100;
    [SerializeField]
    private float emissionRate = 10;
    [SerializeField]
    private AnimationCurve size;
    [SerializeField]
    private float speed = 1;
    [SerializeField]
    private Vector2 gravity = Vector2.zero;
    [SerializeField]
    private Vector2 direction = Vector2.zero;
    [SerializeField]
    private float cone = 30;
    [SerializeField]
    private float rotate;
    [SerializeField]
    private float sizeMin = 1;
    [SerializeField]
    private float sizeMax = 1;
    [SerializeField]
    private float life = 1;
    /// <summary>
    /// One stack of idle clones per template, indexed like samples; idGroup on each particle
    /// records which stack it goes back to.
    /// </summary>
    private Stack<Particles>[] particles;
    private Particles[] samples;
    private LinkedList<Particles> activeParticles = new LinkedList<Particles>();
    private float interval, nextTime;

    [SerializeField]
    private bool isPlay = true;

    private float halfConeRad;

    protected override void Awake()
    {
        base.Awake();

        samples = GetComponentsInChildren<Particles>(true);
        // Integer split, so the pool may end up smaller than the inspector value: 100 over 3
        // templates gives 33 each, and maxCount becomes 99.
        int cnt = maxCount / samples.Length;
        maxCount = cnt * samples.Length;
        particles = new Stack<Particles>[samples.Length];

        for (int i = 0; i < samples.Length; i++)
        {
            particles[i] = new Stack<Particles>();
            for (int j = 0; j < cnt; j++)
            {
                particles[i].Push(Instantiate(samples[i]));
                particles[i].Peek().gameObject.SetActive(false);
            }
            samples[i].gameObject.SetActive(false);
        }

        interval = 1f / emissionRate;
        // The spawn angle is drawn between minus and plus this value; cone 30 gives about 0.262
        // rad, that is ±15 degrees around direction.
        halfConeRad = Mathf.Deg2Rad * cone * 0.5f;
    }

    private void Play()
    {
        isPlay = true;
    }

    private void Pause()
    {
        isPlay = false;
    }

    private void Stop()
    {

    }

    private void OnDestroy()
    {
        if (particles == null) return;
        foreach (var stack in particles)
            foreach (var p in stack)
                if (p != null) Destroy(p.gameObject);
        foreach (var p in activeParticles)
            if (p != null) Destroy(p.gameObject);
    }

    void Update()
    {
        if (particles == null || !isPlay) return;

        float deltatime = Time.deltaTime;

        nextTime += deltatime;
        // Counts the whole ticks due so far. With interval 0.1 and nextTime 0.35, counter is 3.5,
        // so three particles spawn and 0.05 carries over to the next frame.
        float counter = nextTime / interval;
        if (counter > 1)
        {
            nextTime -= (int)counter * interval;
            for (int i = 0; i < (int)counter; i++)
            {
                int index = Random.Range(0, samples.Length);
                // An empty stack ends this frame's burst even if other stacks still hold clones,
                // and the time already subtracted is not given back.
                if (particles[index].Count == 0)
                    break;
                
                Particles p = particles[index].Pop();
                p.idGroup = index;
                p.speed = direction;

                float rn = Random.Range(-halfConeRad, halfConeRad);
                // Rotates direction by rn with the 2D rotation matrix, then normalizes and scales
                // by speed, so only the heading of direction matters, not its length.
                p.speed.x = (direction.x * Mathf.Cos(rn) - direction.y * Mathf.Sin(rn));
                p.speed.y = (direction.x * Mathf.Sin(rn) + direction.y * Mathf.Cos(rn));
                p.speed.Normalize();
                p.speed *= speed;

                p.life = 0;
                p.selfTransform.position = selfTransform.position;
                p.selfTransform.rotation = Quaternion2DHelper.RotationWithDegrees(Random.Range(0, rotate));

                p.initSize = Random.Range(sizeMin, sizeMax);
                p.Size = p.initSize * size.Evaluate(p.life/life);

                p.gameObject.SetActive(true);
                activeParticles.AddLast(p);
            }
        }

        LinkedListNode<Particles> node = activeParticles.First;
        while (node != null)
        {
            LinkedListNode<Particles> next = node.Next;

            //Если ТТЛ закончился убираем из списка и в очередь на рецик. 
            if (node.Value.life >= life)
            {
                node.Value.gameObject.SetActive(false);
                particles[node.Value.idGroup].Push(node.Value);
                activeParticles.Remove(node);
            }

            //обрабатываем
            node.Value.speed += (gravity * deltatime);//считаем скорость
            var position = node.Value.selfTransform.position;
            position.x += node.Value.speed.x * deltatime;
            position.y += node.Value.speed.y * deltatime;//меняем позицию

            node.Value.selfTransform.position = position;
            // The curve is sampled by age fraction, from 0 at spawn to 1 at the end of life.
            node.Value.Size = node.Value.initSize*size.Evaluate(node.Value.life / life);//меняем размер

            node.Value.life += deltatime;

            //следующая частичка
            node = next;
        }
    }
}
