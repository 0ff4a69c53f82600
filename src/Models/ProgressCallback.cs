/*
 * Records bundling start and end actions for the convert, link, arrangement and save progress
 * phases.
 */
using BluePrismCnv.Business.Sherpa;
using System;

namespace BluePrismCnv.Models;

internal record StartEndCallback(Action Start, Action End) : IStartEndCallback;

internal record ProgessCallback(IStartEndCallback Convert, IStartEndCallback Link,
                                IStartEndCallback Arrangement, IStartEndCallback Save) : IProgessCallback;
