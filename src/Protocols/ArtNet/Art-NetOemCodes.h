#define OemUnknown 0x00ff //Manufacturer: Unknown ProductName: Unknown product NumDmxIn: 0 NumDmxOut: 0 DmxPortPhysical: n RdmSupported: n SupportEmail: none SupportName: none CoWeb:none
