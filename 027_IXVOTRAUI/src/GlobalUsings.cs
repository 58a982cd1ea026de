// Several files use these without importing them.
global using CommunityToolkit.Mvvm.Input;
global using IXVOTRA.NngClient.API;
global using IXVOTRA.NngClient.Model;
global using CommunityToolkit.Mvvm.ComponentModel;
global using Framework;
