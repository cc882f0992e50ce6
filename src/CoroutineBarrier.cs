/*
 * Runs a list of coroutine factories in parallel on one MonoBehaviour and yields until all have
 * finished. RunMultiple builds a fresh barrier per call, so counters are never shared between
 * batches. Each routine is wrapped so that finishing increments finishedCount, and the outer loop
 * polls once per frame until that reaches totalCount, then waits one more frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CoroutineBarrier
{
    private CoroutineBarrier(MonoBehaviour runner)
    {
        this.runner = runner;
    }
    
    public static IEnumerator RunMultiple(MonoBehaviour runner, List<Func<IEnumerator>> routines)
    {
        var c = new CoroutineBarrier(runner);
        return c.RunMutlipleCoroutines(routines);
    }

    private IEnumerator RunMutlipleCoroutines(List<Func<IEnumerator>> routines)
    {
        totalCount = routines.Count;
        foreach (var routine in routines)
        {
            runner.StartCoroutine(StartInternalCoroutine(routine));
        }

        while (finishedCount < totalCount)
            yield return null;

        yield return null;
    }

    private IEnumerator StartInternalCoroutine(Func<IEnumerator> routine)
    {
        D.CoreLog("Routine started!", null);
        yield return runner.StartCoroutine(routine());
        D.CoreLog("Routine finished!", null);

        finishedCount++;
        yield return null;
    }

    int totalCount = 0;
    int finishedCount = 0;
    MonoBehaviour runner;
}
