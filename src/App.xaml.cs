/*
 * Builds the service container at startup, before any page resolves its view model from it.
 */
using Microsoft.Extensions.DependencyInjection;

using System.Windows;
using BluePrismCnv.Infrastructure;

namespace BluePrismCnv;

/// <summary>
/// Interaction logic for App.xaml
/// </summary>
public partial class App : Application
{
    protected override void OnStartup(StartupEventArgs e)
    {
        BluePrismCnv.Startup.Configure();
    }    
}
