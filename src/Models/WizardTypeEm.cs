/*
 * Names the three wizard flows: conversion, snippet generation, and duplicates.
 */
namespace BluePrismCnv.Models;

[Serializable]
public enum WizardTypeEm
{
    Convert,
    Snippets,
    Duplicates
}
